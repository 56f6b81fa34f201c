/*
 * Holds a numeric setting in an input field, with a remembered default that can be shown and
 * loaded back into the field.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigValue : MonoBehaviour
{
    public InputField input;
    public Button defaultButton;
    public Text defaultValueText;

    private float defaultValue;

    public void SetDefaultValue(float defaultValue)
    {
        this.defaultValue = defaultValue;
        defaultValueText.text = defaultValue.ToString();
    }

    public void LoadDefaultValue() {
        input.text = defaultValue.ToString();
    }

    public float GetValue()
    {
        // Throws a FormatException if the text is not a valid number, for example when the field
        // is empty.
        return float.Parse(input.text);
    }

    public void LoadValue(float value)
    {
        input.text = value.ToString();
    }
}

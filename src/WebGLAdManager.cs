/*
 * Empty MonoBehaviour component; it declares no fields or methods.
 */
using System;
using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class WebGLAdManager : MonoBehaviour
{
}

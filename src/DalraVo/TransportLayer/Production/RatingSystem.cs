using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    public class RatingSystem: IRatingSystem
    {
        private RatingSystemConfig ratingSystemConfig;

        public RatingSystem(RatingSystemConfig ratingSystemConfig)
        {
            this.ratingSystemConfig = ratingSystemConfig;
        }

        public void Rate(bool showNativePopup)
        {
            Application.OpenURL("market://details?id=" + Application.identifier);
        }
    }
}

/*
 * Cross-promotion contract: Initialize with a MonoBehaviour host and config, call RequestAd for a
 * session, then read the loaded texture or open its store page.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public interface ICrossPromotionManager
    {
        event Action<Texture2D> OnCrossPromotionLoaded;
        event Action OnCrossPromotionFailed;

        void Initialize(MonoBehaviour container, CrossPromotionConfig config);
        void RequestAd(int session);
        bool IsAdLoaded();
        bool IsAdShowed();
        Texture2D GetAdTexture();
        void ShowStorePage(int session);
    }
}

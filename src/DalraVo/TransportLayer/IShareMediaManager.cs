/*
 * Sharing contract for Instagram, Twitter, Facebook and native sharing. Each method takes chooser
 * text, a message and an optional texture, and the network-specific methods default their share
 * type to CHOOSER.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    interface IShareMediaManager
    { 
        void ShareOnInstagram(string chooseText, string message, Texture2D texture = null, InstagramShareType instagramShareType = InstagramShareType.CHOOSER);
        void ShareOnTwitter(string chooseText, string message, Texture2D texture = null, TwitterShareType twitterShareType = TwitterShareType.CHOOSER);
        void ShareOnFacebook(string chooseText, string message, Texture2D texture = null, FacebookShareType facebookShareType = FacebookShareType.CHOOSER);
        void NativeShare(string chooseText, string message, Texture2D texture = null);
    }
}

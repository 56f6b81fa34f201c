/*
 * Passes share requests to a native Android plugin class through Unity's Java bridge. Each call
 * sends the current Unity activity, an optional image as Base64 PNG text, the message and the
 * chooser title. Each social method uses its share type to pick either a direct share into a fixed
 * package and activity, or a chooser call given only the package. NativeShare uses the plugin's
 * general share call with no target package. Every method rebuilds the bridge objects on each call
 * and keeps no state, and the bridge work runs only when the app is on Android.
 */
using UnityEngine;
using System;

namespace DalraVo.TransportLayer.Production
{
    public class ShareMediaManager: IShareMediaManager
    {
        #region Share Functions

        /// <summary>
        /// Shares the on instagram.
        /// </summary>
        /// <param name="chooseText">Text shown while opening the chooser</param>
        /// <param name="message">The message to share with media. Pass string.Empty to share without message, but media should not be null</param>
        /// <param name="texture">The texture media. Pass null to share without media, but message should not be string.Empty</param>
        /// <param name="instagramShareType">This decideds where to forward the user if the platform is installed</param>
        public void ShareOnInstagram(string chooseText, string message, Texture2D texture = null, InstagramShareType instagramShareType = InstagramShareType.CHOOSER)
        {   
            // The platform check guards the Java bridge, because the AndroidJavaClass and
            // AndroidJavaObject types below are usable only in an Android player.
            if(Application.platform == RuntimePlatform.Android)
            {
                // Handles to the plugin class and to the activity Unity runs in; that activity is
                // the first argument of every plugin call in this class.
                AndroidJavaClass shareClass = new AndroidJavaClass("com.dalravo.cgshareplugin.SharePluginClass");
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                
                // FEED and STORY go straight to a named activity in the Instagram package through
                // ShareWithoutChooser. Any other value, CHOOSER included, falls to the default
                // branch, which passes only the package to ShareWithChooser.
                switch(instagramShareType)
                {
                    case InstagramShareType.FEED:
                            // EncodeToPNG needs a readable texture, and Base64 grows the data by a
                            // third, so a 300 KB PNG becomes a 400 KB string sent across the
                            // bridge. With no texture, an empty string takes its place, so the
                            // plugin always gets the same number of arguments.
                            if(texture!= null)
                                {
                                    // Argument order sent to the plugin: activity, image text,
                                    // message, chooser title, package and target activity class.
                                    // The chooser title is passed even though no chooser is
                                    // requested.
                                    shareClass.CallStatic("ShareWithoutChooser",unityActivity,Convert.ToBase64String(texture.EncodeToPNG()),message,chooseText,"com.instagram.android","com.instagram.share.handleractivity.ShareHandlerActivity");   
                                }
                                else
                                {
                                    shareClass.CallStatic("ShareWithoutChooser",unityActivity,string.Empty, message, chooseText, "com.instagram.android","com.instagram.share.handleractivity.ShareHandlerActivity");
                                }
                        break;
                    // Same call as FEED, differing only in the target activity class inside the
                    // same package.
                    case InstagramShareType.STORY:
                                if(texture!= null)
                                {
                                    shareClass.CallStatic("ShareWithoutChooser",unityActivity,Convert.ToBase64String(texture.EncodeToPNG()),message,chooseText,"com.instagram.android","com.instagram.share.handleractivity.StoryShareHandlerActivity");   
                                }
                                else
                                {
                                    shareClass.CallStatic("ShareWithoutChooser",unityActivity,string.Empty, message, chooseText, "com.instagram.android","com.instagram.share.handleractivity.StoryShareHandlerActivity");
                                }
                        break;
                    default:
                                // The chooser path sends one argument fewer than the direct paths
                                // above, because it has no activity class.
                                if(texture!= null)
                                {
                                    shareClass.CallStatic("ShareWithChooser",unityActivity,Convert.ToBase64String(texture.EncodeToPNG()),message,chooseText,"com.instagram.android");   
                                }
                                else
                                {
                                    shareClass.CallStatic("ShareWithChooser",unityActivity,string.Empty, message, chooseText, "com.instagram.android");
                                }
                        break;
                }

                unityActivity.Dispose();
                unityPlayer.Dispose();
                shareClass.Dispose();
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {

            }
        }

        /// <summary>
        /// Shares the on twitter.
        /// </summary>
        /// <param name="chooseText">Text shown while opening the chooser</param>
        /// <param name="message">The message to share with media. Pass string.Empty to share without message, but media should not be null</param>
        /// <param name="texture">The texture media. Pass null to share without media, but message should not be string.Empty</param>
        /// <param name="twitterShareType">This decideds where to forward the user if the platform is installed</param>
        public void ShareOnTwitter(string chooseText, string message, Texture2D texture = null, TwitterShareType twitterShareType = TwitterShareType.CHOOSER)
        {
            // Same bridge setup as the Instagram method; outside Android, nothing is sent.
            if(Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass shareClass = new AndroidJavaClass("com.dalravo.cgshareplugin.SharePluginClass");
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                
                // TWEET and DM each name a fixed activity in the Twitter package; any other value,
                // CHOOSER included, reaches ShareWithChooser with the package alone.
                switch(twitterShareType)
                {
                    case TwitterShareType.TWEET:
                        // Every branch repeats the texture test and the encoding, so a change to
                        // how images are encoded must be made in all six calls of this method.
                        if(texture!= null)
                        {
                            shareClass.CallStatic("ShareWithoutChooser",unityActivity,Convert.ToBase64String(texture.EncodeToPNG()),message,chooseText,"com.twitter.android","com.twitter.composer.ComposerActivity");   
                        }
                        else
                        {
                            shareClass.CallStatic("ShareWithoutChooser",unityActivity,string.Empty, message, chooseText, "com.twitter.android","com.twitter.composer.ComposerActivity");
                        }
                        break;
                    case TwitterShareType.DM:
                        if(texture!= null)
                        {
                            shareClass.CallStatic("ShareWithoutChooser",unityActivity,Convert.ToBase64String(texture.EncodeToPNG()),message,chooseText,"com.twitter.android","com.twitter.app.dm.DMActivity");   
                        }
                        else
                        {
                            shareClass.CallStatic("ShareWithoutChooser",unityActivity,string.Empty, message, chooseText, "com.twitter.android","com.twitter.app.dm.DMActivity");
                        }
                        break;
                    // The default branch also catches enum values added later, which are then
                    // shared through the chooser rather than failing.
                    default:
                        if(texture!= null)
                        {
                            shareClass.CallStatic("ShareWithChooser",unityActivity,Convert.ToBase64String(texture.EncodeToPNG()),message,chooseText,"com.twitter.android");   
                        }
                        else
                        {
                            shareClass.CallStatic("ShareWithChooser",unityActivity,string.Empty, message, chooseText, "com.twitter.android");
                        }
                        break;
                }

                unityActivity.Dispose();
                unityPlayer.Dispose();
                shareClass.Dispose();
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {

            }
        }

        /// <summary>
        /// Shares the on facebook.
        /// </summary>
        /// <param name="chooseText">Text shown while opening the chooser</param>
        /// <param name="message">The message to share with media. Pass string.Empty to share without message, but media should not be null</param>
        /// <param name="texture">The texture media. Pass null to share without media, but message should not be string.Empty</param>
        /// <param name="facebookShareType">This decideds where to forward the user if the platform is installed</param>
        public void ShareOnFacebook(string chooseText, string message, Texture2D texture = null, FacebookShareType facebookShareType = FacebookShareType.CHOOSER)
        {
            // Same structure as the other social methods; only the package and the activity names
            // differ.
            if(Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass shareClass = new AndroidJavaClass("com.dalravo.cgshareplugin.SharePluginClass");
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                // POST and STORY each name a fixed activity in the Facebook package; anything
                // else, CHOOSER included, goes through ShareWithChooser.
                switch(facebookShareType)
                {
                    case FacebookShareType.POST:
                            if(texture!= null)
                                {
                                    shareClass.CallStatic("ShareWithoutChooser",unityActivity,Convert.ToBase64String(texture.EncodeToPNG()),message,chooseText,"com.facebook.katana","com.facebook.composer.shareintent.ImplicitShareIntentHandlerDefaultAlias");   
                                }
                                else
                                {
                                    shareClass.CallStatic("ShareWithoutChooser",unityActivity,string.Empty, message, chooseText, "com.facebook.katana","com.facebook.composer.shareintent.ImplicitShareIntentHandlerDefaultAlias");
                                }
                        break;
                    case FacebookShareType.STORY:
                                if(texture!= null)
                                {
                                    shareClass.CallStatic("ShareWithoutChooser",unityActivity,Convert.ToBase64String(texture.EncodeToPNG()),message,chooseText,"com.facebook.katana","com.facebook.inspiration.shortcut.InspirationCameraExternalShareActivityTestA");   
                                }
                                else
                                {
                                    shareClass.CallStatic("ShareWithoutChooser",unityActivity,string.Empty, message, chooseText, "com.facebook.katana","com.facebook.inspiration.shortcut.InspirationCameraExternalShareActivityTestA");
                                }
                        break;
                    default:
                            // With a texture the image text is the Base64 PNG; without one it is
                            // an empty string, which the plugin receives in the same position.
                            if(texture!= null)
                                {
                                    shareClass.CallStatic("ShareWithChooser",unityActivity,Convert.ToBase64String(texture.EncodeToPNG()),message,chooseText,"com.facebook.katana");   
                                }
                                else
                                {
                                    shareClass.CallStatic("ShareWithChooser",unityActivity,string.Empty, message, chooseText, "com.facebook.katana");
                                }
                        break;
                }

                unityActivity.Dispose();
                unityPlayer.Dispose();
                shareClass.Dispose();
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {

            }
        }

        /// <summary>
        /// Native chooser
        /// </summary>
        /// <param name="chooseText">Text shown while opening the chooser</param>
        /// <param name="message">The message to share with media. Pass string.Empty to share without message, but media should not be null</param>
        /// <param name="texture">The texture media. Pass null to share without media, but message should not be string.Empty</param>
        public void NativeShare(string chooseText,string message,Texture2D texture = null)
        {
            // Unlike the social methods, this sends no package or activity class, only the
            // activity, image text, message and chooser title.
            if(Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass shareClass = new AndroidJavaClass("com.dalravo.cgshareplugin.SharePluginClass");
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                // A null texture becomes an empty string. Nothing here checks that at least one of
                // texture or message carries content, so passing neither reaches the plugin
                // unchanged.
                if(texture!= null)
                {
                    shareClass.CallStatic("NativeShare",unityActivity,Convert.ToBase64String(texture.EncodeToPNG()),message,chooseText);   
                }
                else
                {
                    shareClass.CallStatic("NativeShare",unityActivity,string.Empty, message, chooseText);
                }

                unityActivity.Dispose();
                unityPlayer.Dispose();
                shareClass.Dispose();
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {

            }
        }
        #endregion Share Functions       
    }
}

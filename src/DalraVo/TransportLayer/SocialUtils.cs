/*
 * Share styles for each network; CHOOSER is 0 in each and is the default in IShareMediaManager.
 */
using UnityEngine;
using UnityEngine.Events;

namespace DalraVo.TransportLayer
{
    public enum FacebookShareType
    {
        CHOOSER,
        POST,
        STORY
    }

    public enum InstagramShareType
    {
        CHOOSER,
        FEED,
        STORY
    }

    public enum TwitterShareType
    {
        CHOOSER,
        TWEET,
        DM
    }
}

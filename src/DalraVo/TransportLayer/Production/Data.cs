/*
 * Serializable struct that wraps a single public string field named data.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace DalraVo.TransportLayer.Production
{
    [Serializable]
    struct Data
    {
        public string data;
    }
}

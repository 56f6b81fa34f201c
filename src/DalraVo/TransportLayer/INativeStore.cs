/*
 * Store contract that opens a store page for a given ID.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalraVo.TransportLayer
{
    interface INativeStore
    {
        void OpenStore(string id);
    }
}

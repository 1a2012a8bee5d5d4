/*
 * Permission kinds numbered from 1, so a default zero value matches none of them.
 */
using System.Collections.Concurrent;

using UnityEngine;

namespace ETModel
{
    public enum GamePermission
    {
        eMicrophone = 1,
        eLocation,
        eCamera,
        eExternalStorage,
    }
}

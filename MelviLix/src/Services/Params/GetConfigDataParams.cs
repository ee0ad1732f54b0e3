/*
 * Serializable data pairing a current path with a list of manager names.
 */
using System;
using System.Collections.Generic;

namespace MelviLix.Services.Params
{
    [Serializable]
    public class GetConfigDataParams
    {
        public string CurrentPath;
        public List<string> Managers;
    }
}

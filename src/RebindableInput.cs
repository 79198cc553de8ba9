using System;
using UnityEngine;

namespace Jalmeria
{
    /// <summary>
    /// Reads keys by input name through the current bindings of RebindableData; with no
    /// RebindableData in the scene no input is ever down.
    /// </summary>
    public static class RebindableInput
    {
        public static bool GetKeyDown(string inputName)
        {
            return IsBoundKey(inputName, Input.GetKeyDown);
        }

        public static bool GetKey(string inputName)
        {
            return IsBoundKey(inputName, Input.GetKey);
        }

        private static bool IsBoundKey(string inputName, Func<KeyCode, bool> keyTest)
        {
            if (RebindableData.Instance != null)
            {
                foreach (RebindableKey key in RebindableData.Instance.GetCurrentKeys())
                {
                    if (key.inputName == inputName && keyTest(key.input))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}

using System;
using UnityEngine;

namespace Jalmeria
{
    /// <summary>
    /// One binding: the key that triggers an input name such as "EndTurn".
    /// </summary>
    [Serializable]
    public class RebindableKey
    {
        public string inputName;
        public KeyCode input;

        public RebindableKey(string inputName, KeyCode input)
        {
            this.inputName = inputName;
            this.input = input;
        }
    }
}

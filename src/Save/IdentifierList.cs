/*
 * Serializable dictionary mapping integer ids to strings.
 */
using System;

namespace Jalmeria.Save
{
    [Serializable]
    public class IdentifierList : SerializableDictionary<int, string>{
    }
}

using System;
using System.Runtime.Serialization;

namespace Jalmeria.Save
{
    /// <summary>
    /// Saves a System.Type as its assembly-qualified name, as Unity's runtime does on its own;
    /// .NET's formatter does not serialize types otherwise.
    /// </summary>
    public class TypeSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            info.SetType(typeof(TypeReference));
            info.AddValue("name", ((Type)obj).AssemblyQualifiedName);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            return obj;
        }

        /// <summary>Stands in the stream for a type and resolves to it when read back.</summary>
        [Serializable]
        private class TypeReference : IObjectReference, ISerializable
        {
            private readonly string name;

            private TypeReference(SerializationInfo info, StreamingContext context)
            {
                name = info.GetString("name");
            }

            public object GetRealObject(StreamingContext context)
            {
                return Type.GetType(name, true);
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                throw new NotSupportedException();
            }
        }
    }
}

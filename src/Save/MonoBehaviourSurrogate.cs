/*
 * Lets .NET formatter serialization store references to MonoBehaviours as ids rather than their
 * contents, and resolves them again on load. GetObjectData writes a null flag, then the
 * component's assembly-qualified type, its prefab id and, for objects with a parent, an object id
 * from SaveController. SetObjectData reads the same flags back to decide whether to return null,
 * the prefab's component or a scene object's component.
 */
using UnityEngine;
using System.Runtime.Serialization;

namespace Jalmeria.Save
{
    public class MonoBehaviourSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Equals(null) also catches destroyed Unity objects, which are not C# null but compare
            // equal to null.
            if (obj == null || obj.Equals(null))
            {
                info.AddValue("isNull", true);
            }
            else
            {
                info.AddValue("isNull", false);
                GameObject gameObject = ((MonoBehaviour)obj).gameObject;
                PrefabIdentifier prefabIdentifier = gameObject.GetComponent<PrefabIdentifier>();
                // Every referenced object needs a PrefabIdentifier; without one, serialization
                // stops with an exception.
                if (prefabIdentifier == null)
                {
                    throw new System.Exception("Cannot serialize a reference to a prefab without a PrefabIdentifier component");
                }
                info.AddValue("componentType", obj.GetType().AssemblyQualifiedName);
                info.AddValue("prefabId", prefabIdentifier.id);
                bool isPrefab;
                // An object without a parent is treated as the prefab itself, so only the prefab
                // id is stored for it.
                if (gameObject.transform.parent == null)
                {
                    isPrefab = true;
                }
                else
                {
                    info.AddValue("objectId", SaveController.GetGameObjectId(gameObject).ToString());
                    isPrefab = false;
                }
                info.AddValue("isPrefab", isPrefab);
            }
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            if (info.GetBoolean("isNull"))
            {
                return null;
            }
            GameObject prefab = GlobalControl.Instance.prefabDictionary.GetPrefab(info.GetString("prefabId"));
            System.Type type = System.Type.GetType(info.GetString("componentType"));
            if (info.GetBoolean("isPrefab"))
            {
                return prefab.GetComponent(type);
            }
            // The object id, written as text, is read back as an integer and looked up together
            // with its prefab.
            return SaveController.GetGameObjectById(info.GetInt32("objectId"), prefab).GetComponent(type);
        }
    }
}

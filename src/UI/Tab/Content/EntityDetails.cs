/*
 * Tab content that is handed a selected entity to show details for.
 */
using UnityEngine;

namespace Jalmeria.UI.Tab.Content
{
    public abstract class EntityDetails : TabContent
    {
        public abstract void SetSelectedEntity(object entity);
    }
}

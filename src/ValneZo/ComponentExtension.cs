/*
 * Forwards each search from a Component to the matching GameObjectExtension method on its
 * gameObject, so results and null cases are those of the GameObject versions; for example,
 * GetComponentInParents begins at the parent and ignores the component's own object.
 */
using UnityEngine;

namespace ValneZo {
    public static class ComponentExtension {
        public static T GetComponentInSelfOrParent<T>(this Component comp) where T : Component {
            return comp.gameObject.GetComponentInSelfOrParent<T>();
        }

        public static T GetComponentInParents<T>(this Component comp) where T : Component {
            return comp.gameObject.GetComponentInParents<T>();
        }

        /// <summary>
        /// The interface searches consider only MonoBehaviour components, and isIncludeInactive is
        /// passed through to GetComponentsInChildren.
        /// </summary>
        public static T GetInterfaceComponentInChildren<T>(this Component comp, bool isIncludeInactive = false) where T : class {
            return comp.gameObject.GetInterfaceComponentInChildren<T>(isIncludeInactive);
        }

        public static T[] GetInterfaceComponentsInChildren<T>(this Component comp, bool isIncludeInactive = false) where T : class {
            return comp.gameObject.GetInterfaceComponentsInChildren<T>(isIncludeInactive);
        }

        public static T[] GetInterfaceComponents<T>(this Component comp) where T : class {
            return comp.gameObject.GetInterfaceComponents<T>();
        }

        public static T GetInterfaceComponent<T>(this Component comp) where T : class {
            return comp.gameObject.GetInterfaceComponent<T>();
        }
    }
}

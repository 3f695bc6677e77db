/*
 * Adds GameObject searches that climb the parent chain, look through children or the object
 * itself, and find components by interface type. Parent walks begin at transform.parent, so the
 * object itself is checked only by the SelfOr methods, and results run from the nearest ancestor
 * outward. Interface searches test only MonoBehaviour components with an as cast, so an interface
 * implemented by another Component type is not found. The OrFail variants log an error and pause
 * the editor with Debug.Break when nothing is found, then still return null.
 */
using System.Collections.Generic;

using System.Linq;

using UnityEngine;

namespace ValneZo {
    public static class GameObjectExtension {

        /// <summary>
        /// GetComponentsInChildren includes the object's own renderers but, in this overload, skips
        /// inactive child objects.
        /// </summary>
        public static void SetRendererActiveRecursively(this GameObject gameobject, bool toggle) {
            var renderers = gameobject.GetComponentsInChildren<Renderer>();
            for (int i=0;i<renderers.Length;i++) {
                renderers[i].enabled = toggle;
            }
        }

        /// <summary>
        /// Returns one component despite the plural name: the first T on the object itself, else
        /// the nearest ancestor's.
        /// </summary>
        public static T GetInterfaceComponentsInSelfOrParents<T>(this GameObject gameobject) where T : class {
            T interfaceComp = gameobject.GetInterfaceComponent<T>();

            if (interfaceComp == null) {
                interfaceComp = gameobject.GetInterfaceComponentInParents<T>();
            }

            return interfaceComp;
        }

        public static T[] GetInterfaceComponentsInParents<T>(this GameObject gameobject) where T : class {
            // MonoBehaviours of every ancestor are gathered, nearest parent first, before
            // filtering.
            var list2 = gameobject.GetComponentsInParents<MonoBehaviour>();
            // Parent MonoBehaviours that do not implement T are skipped.
            return list2.OfType<T>().ToArray();
        }

        public static T GetInterfaceComponentInParents<T>(this GameObject gameobject) where T : class {
            if (gameobject != null) {
                // Stops at the first ancestor holding any component that implements T; a null
                // gameobject returns null.
                for (Transform t = gameobject.transform.parent; t != null; t = t.parent) {
                    T interfaceComp = t.gameObject.GetInterfaceComponent<T>();

                    if (interfaceComp != null) {
                        return interfaceComp;
                    }
                }
            }

            return default(T); // return null of the type T.
        }

        /// <summary>
        /// Collects every T from all ancestors, nearest first; a null gameobject gives an empty
        /// array.
        /// </summary>
        public static T[] GetComponentsInParents<T>(this GameObject gameobject) where T : Component {
            List<T> componentList = new List<T>();
            if (gameobject != null) {
                for (Transform t = gameobject.transform.parent; t != null; t = t.parent) {
                    T[] component = t.GetComponents<T>();
                    if (component != null) {
                        componentList.AddRange(component);
                    }
                }
            }

            return componentList.ToArray();
        }

        public static T GetComponentInParents<T>(this GameObject gameobject) where T : Component {
            if (gameobject != null) {
                for (Transform t = gameobject.transform.parent; t != null; t = t.parent) {
                    T component = t.GetComponent<T>();
                    if (component != null) {
                        return component;
                    }
                }
            }

            return default(T); // return null of the type T.
        }

        public static T GetInterfaceComponentInChildren<T>(this GameObject gameobject, bool isIncludeInactive = false) where T : class {
            // The search covers the object and its descendants in GetComponentsInChildren order
            // and returns the first match.
            var list = gameobject.GetComponentsInChildren<MonoBehaviour>(isIncludeInactive);
            for (int i=0;i<list.Length;i++) {
                T obj = list[i] as T;
                if (obj != null) {
                    return obj;
                }
            }

            return default(T); // return null of the type T.
        }

        public static T[] GetInterfaceComponentsInChildren<T>(this GameObject gameobject, bool isIncludeInactive = false) where T : class {
            var list = gameobject.GetComponentsInChildren<MonoBehaviour>(isIncludeInactive);
            List<T> returnList = new List<T>();
            for(int i=0;i<list.Length;i++) {
                T obj = list[i] as T;
                if (obj != null) {
                    returnList.Add(obj);
                }
            }

            return returnList.ToArray(); 
        }

        public static T[] GetInterfaceComponents<T>(this GameObject gameobject) where T : class {
            var list = gameobject.GetComponents<MonoBehaviour>();
            List<T> returnList = new List<T>();
            for (int i = 0; i < list.Length; i++) {
                T obj = list[i] as T;
                if (obj != null) {
                    returnList.Add(obj);
                }
            }

            return returnList.ToArray();
        }

        public static T GetInterfaceComponent<T>(this GameObject gameobject) where T : class {
            var list = gameobject.GetComponents<MonoBehaviour>();
            for (int i = 0; i < list.Length; i++) {
                T obj = list[i] as T;
                if (obj != null) {
                    return obj;
                }
            }

            return default(T); // return null of the type T.
        }

        /// <summary>
        /// Works like the overload above but passes over the exclude instance, so a component can
        /// find another implementer of T on its own object; both sides are cast to object, making
        /// this a reference comparison.
        /// </summary>
        public static T GetInterfaceComponent<T>(this GameObject gameobject, MonoBehaviour exclude) where T : class {
            var list = gameobject.GetComponents<MonoBehaviour>();
            for(int i=0;i<list.Length;i++) {
                T obj = list[i] as T;
                if ((object)obj == (object)exclude) { continue; }
                
                if (obj != null) {
                    return obj;
                }
            }

            return default(T); // return null of the type T.
        }

        /// <summary>
        /// Only the object itself is searched; Debug.Break pauses play in the editor, and the
        /// caller still receives null.
        /// </summary>
        public static T GetComponentOrFail<T>(this GameObject gameobject) where T : Component {
            T comp = gameobject.GetComponent<T>();
            if (comp == null) {
                Debug.LogError("Failed to find " + typeof(T));
                Debug.Break();
                return null;
            }

            return comp;
        }

        /// <summary>
        /// Searches ancestors only, starting at the parent.
        /// </summary>
        public static T GetComponentInParentsOrFail<T>(this GameObject gameobject) where T : Component {
            T comp = gameobject.GetComponentInParents<T>();
            if (comp == null) {
                Debug.LogError("Failed to find " + typeof(T));
                Debug.Break();
                return null;
            }

            return comp;
        }

        public static T GetComponentInSelfOrParentsOrFail<T>(this GameObject gameobject) where T : Component {
            T comp = gameobject.GetComponent<T>();
            if(comp == null) {
                comp = gameobject.GetComponentInParents<T>();
            }

            if (comp == null) {
                Debug.LogError("Failed to find " + typeof(T));
                Debug.Break();
                return null;
            }

            return comp;
        }

        public static T GetComponentInChildrenOrFail<T>(this GameObject gameobject) where T : Component {
            T comp = gameobject.GetComponentInChildren<T>();
            if (comp == null) {
                Debug.LogError("Failed to find " + typeof(T));
                Debug.Break();
                return null;
            }

            return comp;
        }

        /// <summary>
        /// Checks the object first, then climbs one parent at a time until a T is found or the root
        /// is passed, returning null if none is found.
        /// </summary>
        public static T GetComponentInSelfOrParent<T>(this GameObject gameobject) where T : Component {
            if (gameobject != null) {
                Transform curTrans = gameobject.transform;
                T component = gameobject.GetComponent<T>();
                while (component == null && curTrans.parent != null) {
                    curTrans = curTrans.parent; // go up the hierarchy.
                    component = curTrans.GetComponent<T>();
                }

                return component;
            }

            return default(T); // return null of the type T.
        }
    }
}

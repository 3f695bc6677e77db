using UnityEngine;

namespace ValneZo {
    /// <summary>
    /// Extension forms of Support's GameObject helpers (Support is a struct, so it cannot hold
    /// extension methods itself).
    /// </summary>
    public static class GameObjectSupportExtension {
        public static T GetComponentInParentsOrSelf<T>(this GameObject gameobject) where T : Component {
            return Support.GetComponentInParentsOrSelf<T>(gameobject);
        }

        public static void SetLayerRecursively(this GameObject gameobject, int layer) {
            Support.SetLayerRecursively(gameobject, layer);
        }
    }
}

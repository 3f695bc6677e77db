/*
 * Enables or disables a Behaviour together with every Behaviour that GetComponentsInChildren
 * finds.
 */
using UnityEngine;

namespace ValneZo {
    public static class BehaviourExtension {
        public static void SetEnabledRecursively(this Behaviour behaviour, bool enable) {
            behaviour.enabled = enable;

            // This search includes the behaviour's own GameObject, so sibling components there
            // switch too, and this overload skips inactive child objects.
            Behaviour[] behaviourList = behaviour.GetComponentsInChildren<Behaviour>();
            foreach(Behaviour child in behaviourList) {
                child.enabled = enable;
            }
        }
    }
}

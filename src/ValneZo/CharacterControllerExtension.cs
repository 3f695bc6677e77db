/*
 * Gives CharacterController a debug string taken from its transform and a step that moves it
 * toward a point between two positions.
 */
using System;

using UnityEngine;

namespace ValneZo {
    public static class CharacterControllerExtension {
        public static string DebugLog(this CharacterController character) {
            return character.transform.DebugLog();
        }
        
        public static void LerpPosition(this CharacterController character, Vector3 positionFrom, Vector3 positionTo, float time) {
            Debug.Log("lerping: (" + (positionFrom - positionTo) + "): " + Math.Vector3Lerp(positionFrom, positionTo, time).DebugLog());
            // The interpolated position, scaled by Time.deltaTime, is passed to SimpleMove, which
            // treats its argument as a speed.
            character.SimpleMove(Math.Vector3Lerp(positionFrom, positionTo, time) * Time.deltaTime);
        }
    }
}

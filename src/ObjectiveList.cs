/*
 * Lists the objective prefabs that ObjectiveManager.Init spawns, one instance each.
 */
using UnityEngine;
using Jalmeria.Objectives;
public class ObjectiveList : MonoBehaviour {
    public Objective[] objectives;
}

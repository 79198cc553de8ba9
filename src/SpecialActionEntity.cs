/*
 * Holds text keys and a list of prerequisite objectives for a special action. The description key
 * switches from the first to the second once the objective manager reports every objective
 * complete.
 */
using Jalmeria.Objectives;
using UnityEngine;

public class SpecialActionEntity : MonoBehaviour
{
    public Objective[] objectivesToBeCompleted;

    public string titleKey;
    public string description1Key;
    public string description2Key;
    public string actionButtonKey;

    public bool AreObjectivesCompleted()
    {
        // An empty array yields true, and the first incomplete objective returns false.
        foreach (var objective in objectivesToBeCompleted)
        {
            if (!Jalmeria.Village.Village.Instance.objectiveManager.IsCompleted(objective))
            {
                return false;
            }
        }
        return true;
    }

    public string GetDescriptionKey()
    {
        return AreObjectivesCompleted() ? description2Key : description1Key;
    }
}

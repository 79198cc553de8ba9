/*
 * Drives level objectives: Init spawns every prefab from an ObjectiveList, restores saved
 * completions by prefab id, then reveals objectives whose requirements are all completed. Each
 * objective sits in exactly one of three lists, hidden, active or completed. Active objectives are
 * enabled and listened to; when one completes it is disabled, moved to completed, checked for
 * victory or defeat, and the search for newly unlocked objectives runs again before the window is
 * refreshed. GetCompletedObjectiveIds gives the ids to save for a later Init.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalmeria.UI.Window;
using Jalmeria.Save;
namespace Jalmeria.Objectives {
    public class ObjectiveManager : MonoBehaviour
    {
        /// <summary>
        /// Stays null until Init receives a list, which GetCompletedObjectiveIds uses to return
        /// null.
        /// </summary>
        private ObjectiveList objectiveList;

        List<Objective> hiddenObjectives;
        List<Objective> activeObjectives;
        List<Objective> completedObjectives;

        public ObjectivesWindow objectivesWindow;

        /// <summary>
        /// A null list leaves the manager uninitialized; otherwise instantiation must come before
        /// the search, which reads the hidden and completed lists it fills.
        /// </summary>
        public void Init(ObjectiveList objectiveList, string[] completedObjectiveIds = null)
        {
            if(objectiveList != null)
            {
                this.objectiveList = objectiveList;
                hiddenObjectives = new List<Objective>();
                activeObjectives = new List<Objective>();
                completedObjectives = new List<Objective>();
                InstantiatePrefabs(completedObjectiveIds);
                SearchForNewObjectives();
                UpdateUI();
            }
        }

        private void InstantiatePrefabs(string[] completedObjectiveIds)
        {
            foreach (Objective objective in objectiveList.objectives)
            {
                Objective instance = Instantiate(objective, transform, false);
                // Restored completions call no listener because none are attached yet, and they
                // skip CheckGameOver, so loading a save cannot trigger victory or defeat.
                instance.Completed = Utility.Contains(completedObjectiveIds, instance.GetComponent<PrefabIdentifier>().id);
                if (instance.Completed)
                {
                    completedObjectives.Add(instance);
                }
                else
                {
                    hiddenObjectives.Add(instance);
                }
            }
        }

        public void UpdateUI()
        {
            // The lists exist only after Init received a list, so an earlier call does nothing.
            if(activeObjectives !=null && completedObjectives != null)
            {
                objectivesWindow.SetObjectives(activeObjectives, completedObjectives);
            }
        }

        /// <summary>
        /// Moves every hidden objective whose requirements are met into active or completed,
        /// returning whether any moved and telling the window how many appeared.
        /// </summary>
        private bool SearchForNewObjectives()
        {
            bool newObjectiveFound;
            bool result = false;
            int newObjectivesQuantity = 0;
            // Passes repeat while an objective turns out completed when revealed, since it may
            // unlock others; e.g. A completed at reveal can reveal B, which needs A, on the next
            // pass.
            do
            {
                newObjectiveFound = false;

                List<Objective> found = new List<Objective>();
                foreach (Objective objective in hiddenObjectives)
                {
                    if (AreRequirementsFullfilled(objective))
                    {
                        found.Add(objective);
                        // The count covers every revealed objective over all passes, including
                        // ones completed at reveal.
                        newObjectivesQuantity++;
                    }
                }

                // Matches are collected first and removed afterwards because hiddenObjectives
                // cannot be changed while it is being iterated.
                foreach (Objective objective in found)
                {
                    result = true;
                    hiddenObjectives.Remove(objective);

                    //need to refresh value before checking if completed
                    if(objective is ObjectiveWithCount)
                    {
                        (objective as ObjectiveWithCount).CheckCompleted();
                    }
                    
                    // Completed here raises no listener call yet, because listeners are attached
                    // only in the else branch, so the defeat and victory checks are made here.
                    if (objective.Completed)
                    {
                        completedObjectives.Add(objective);
                        CheckGameOver(objective);

                        //need to search for new objective if completed at the moment it is revealed
                        newObjectiveFound = true;
                    }
                    else
                    {
                        // Enable runs before the listener is attached, and objectives reach this
                        // branch only while not completed.
                        activeObjectives.Add(objective);
                        objective.Enable();
                        objective.objectiveCompleteListeners += OnObjectiveComplete;
                    }
                }
            } while (newObjectiveFound);

            // Runs even when nothing was found, passing 0.
            objectivesWindow.SetNewObjectives(newObjectivesQuantity);
            return result;
        }

        private bool AreRequirementsFullfilled(Objective objective)
        {
            foreach (Objective requirement in objective.requirements)
            {
                if (!IsCompleted(requirement))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares prefab ids rather than references, so a requirement pointing at a prefab
        /// matches its spawned copy.
        /// </summary>
        public bool IsCompleted(Objective requirement)
        {
            foreach (Objective requirementFulfilled in completedObjectives)
            {
                if (requirementFulfilled.GetComponent<PrefabIdentifier>().id == requirement.GetComponent<PrefabIdentifier>().id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Disabling first stops further events; the game-over check runs before revealing
        /// follow-up objectives, and the UI is refreshed last with the final lists.
        /// </summary>
        void OnObjectiveComplete(Objective objective)
        {
            objective.Disable();
            activeObjectives.Remove(objective);
            completedObjectives.Add(objective);
            CheckGameOver(objective);
            SearchForNewObjectives();
            UpdateUI();
        }

        private void CheckGameOver(Objective objective)
        {
            // Defeat takes precedence: a defeat objective never triggers the victory check.
            if (objective.gameLostIfCompleted)
            {
                Village.Village.Instance.GameLost(GameOver.GameOverCause.DefeatObjectiveCompleted, objective);
            }
            else if (objective.requiredToWin && !RequiredToWinObjectivesRemain())
            {
                Village.Village.Instance.GameWon();
            }
        }

        public string[] GetCompletedObjectiveIds()
        {
            if (objectiveList == null)
            {
                return null;
            }
            else
            {
                // Ids follow completion order, restored completions first.
                string[] result = new string[completedObjectives.Count];
                for (int i = 0; i < completedObjectives.Count; i++)
                {
                    result[i] = completedObjectives[i].GetComponent<PrefabIdentifier>().id;
                }
                return result;
            }
        }

        private bool RequiredToWinObjectivesRemain()
        {
            for (int i = 0; i < activeObjectives.Count; i++)
            {
                if (activeObjectives[i].requiredToWin)
                {
                    return true;
                }
            }

            for (int i = 0; i < hiddenObjectives.Count; i++)
            {
                if (hiddenObjectives[i].requiredToWin)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Keeps child entities near the player active and deactivates those more than 30 units away,
 * spreading the checks over time. Init collects each child's EntityDisabler and restarts the Check
 * coroutine. Check visits one entity per wait, so one full pass takes about half a second of real
 * time. Destroyed entities are queued in a separate list during the pass and removed afterwards,
 * because the list being enumerated cannot change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentManager : MonoBehaviour
{
        private Transform t;

        private const float MAX_DIST = 30f;

        private List<EntityDisabler> entities;
        private List<EntityDisabler> remove;

        public void Init()
        {
                t = Player.Instance.transform;
                entities = new List<EntityDisabler>();
                remove = new List<EntityDisabler>();
                //populate
                for(int i = 0; i < transform.childCount; i++)
                {
                        if (transform.GetChild(i).TryGetComponent(out EntityDisabler ed))
                                entities.Add(ed);
                }

                // One Check loop at a time: the earlier one would walk and edit the same lists.
                StopAllCoroutines();
                StartCoroutine(Check());
        }

        private IEnumerator Check()
        {
                float cycletime = 0.5f;
                int entitycount = entities.Count;
                // With 50 entities, each wait is 0.01 seconds.
                float timeperiteration = cycletime / entitycount;

                while (true)
                {
                        foreach (var entity in entities)
                        {
                                // Under Unity's null comparison, a destroyed child equals null, so
                                // it is queued for removal and not touched.
                                if (entity == null)
                                {remove.Add(entity); continue; }
                                
                                float dist = Vector2.Distance(entity.position, t.position);

                                if (dist > MAX_DIST)
                                        entity.Set(false);
                                else
                                        entity.Set(true);

                                yield return new WaitForSecondsRealtime(timeperiteration);
                        }
                        
                        if (remove.Count > 0)
                        {
                                remove.ForEach(x => entities.Remove(x));
                                entitycount = entities.Count;
                                timeperiteration = cycletime / entitycount;
                        }
                        remove.Clear();

                        // If the list is empty, the foreach never yields, so without this wait the
                        // while loop would spin forever within one frame.
                        if (entitycount == 0)
                                yield return new WaitForSecondsRealtime(cycletime);
                }
        }
}

/*
 * Matches registered Drag objects to registered Drop slots. While a Drag moves, the slots it
 * overlaps are tracked for that Drag. On release it snaps to the nearest free slot, or else it is
 * reported as released. Each Drag gets a DragData record that both subscribed lambdas capture, so
 * its events update only its own record. Moving a Drag that already sits in a slot first frees
 * that slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Edu {
    public class DragAndDrop : MonoBehaviour {
        List<DragData> dragObjects = new List<DragData>();
        List<Drop> dropObjects = new List<Drop>();

        public event Action<Drag, Drop> OnDrop;
        public event Action<Drag> OnRelease;

        public void AddDrag(Drag drag) {
            var dragData = new DragData { Drag = drag };
            dragObjects.Add(dragData);
            drag.ForwardDrag += (Vector3 displacement) => { OnDrag(dragData); };
            drag.ForwardDragEnd += () => { OnDragEnd(dragData); };
        }

        public void AddDrop(Drop drop) {
            dropObjects.Add(drop);
        }

        void OnDrag(DragData drag) {
            //Check touching stops
            if(drag.droppedOn)
            {
                // Any movement counts as leaving the slot, so the slot becomes free again.
                drag.droppedOn.ClearDrag();
                drag.droppedOn = null;
            }
            foreach (var stop in dropObjects) {
                // A slot is added only if it is free at the moment of contact, and the Contains
                // test keeps each slot listed once.
                if (stop.CheckClose(drag.Drag) && !drag.touchingDrops.Contains(stop) && !stop.CurrentDrag) {
                    drag.touchingDrops.Add(stop);
                }
            }
            // Slots that no longer overlap are dropped, so the list holds only slots overlapping
            // the current position.
            drag.touchingDrops.RemoveAll((drop) => {
                return !drop.CheckClose(drag.Drag);
            });
        }

        void OnDragEnd(DragData drag) {
            if (drag.touchingDrops.Count < 1) {
                if(OnRelease != null) OnRelease(drag.Drag);
                return;
            }

            // closest starts as the first touching slot. If no listed slot is still Available,
            // closest stays unavailable and the else branch reports a release. For example, with a
            // taken slot at distance 5 and a free one at distance 8, the slot at 8 is chosen.
            float minDist = float.PositiveInfinity;
            Drop closest = drag.touchingDrops[0];
            foreach (var drop in drag.touchingDrops) {
                if ( ! drop.Available) continue;
                float dist = Vector3.Distance(drop.transform.position, drag.Drag.transform.position);
                if (dist < minDist) {
                    closest = drop;
                    minDist = dist;
                }
            }
            if (closest.Available) {
                closest.SetDrag (drag.Drag);
                drag.touchingDrops.Clear ();
                drag.droppedOn = closest;
                if (OnDrop != null) {
                    OnDrop (drag.Drag, closest);
                }
            } else {
                if (OnRelease != null)
                    OnRelease (drag.Drag);
            }
        }

        public void ResetDrags()
        {
            for(int i = 0; i < dragObjects.Count; ++i)
            {
                var drag = dragObjects[i];
                if (drag.droppedOn != null)
                {
                    drag.droppedOn.ClearDrag();
                    drag.droppedOn = null;
                }
            }

            foreach(var drop in dropObjects)
            {
                drop.ClearDrag();
            }
        }

        public class DragData {
            public Drag Drag;
            public List<Drop> touchingDrops = new List<Drop>();
            public Drop droppedOn;
        }
    }
}

/*
 * Runs a matching game in rounds, where each round puts item images on the options and item texts
 * on the drop slots in shuffled order. Once every slot is filled, the round is graded. A fully
 * correct round scores each item as right or retried. Otherwise, the round's items are flagged for
 * retry and queued after the whole rounds, and the total grows. After feedback and a pause, the
 * next batch is dealt, until the item index reaches the total.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CollectionExtensions;
using Edu;
using UnityEngine;

namespace DragAndDropGame {
    public class Game : GameManager {
        #region Game Logic

        public class Pair {
            public string Drag;
            public Sprite DragImage;
            public string Drop;
            public bool retry;
        }

        public class BaseData {
            public List<Pair> Items;
        }

        public BaseData Data = new BaseData();

        public DNDGDrop[] Drops;
        public GameObject[] OptionObjects;

        public class BaseData2 {
            public string Image;
        }

        DragAndDrop dnd;

        /// <summary>
        /// Index of the next item to deal; the round just dealt occupies the items right before it.
        /// </summary>
        private int _itemIndex;
        private int _corrects;
        private int _total;

        protected override void Awake() {
            base.Awake();
        }

        /// <summary>
        /// Registers each option's Drag and each slot's Drop with the DragAndDrop component and
        /// subscribes OnDrop to its drop event.
        /// </summary>
        protected override void ApiStart() {
            base.ApiStart();

            dnd = GetComponent<DragAndDrop>();
            for (int i = 0; i < OptionObjects.Length; i++) {
                var opt = OptionObjects[i];
                dnd.AddDrag(opt.GetComponentInChildren<Drag>());
            }


            foreach (var d in Drops) {
                dnd.AddDrop(d.GetComponent<Drop>());
            }

            dnd.OnDrop += OnDrop;

            GameUI.Inst.SetUIGame(GetComponent<RectTransform>());
        }

        IEnumerator StartGame() {
            yield return new WaitForSeconds(0.1f);
            SetState(State.HelpScreen);
        }

        protected override void SetState(State aState) {
            base.SetState(aState);
        }

        protected override void Update() {
            base.Update();

            // Switching to Playing before initGame keeps State.Start from being handled again on a
            // later frame.
            switch (_state) {
                case State.Start:
                    SetState(State.Playing);
                    initGame();
                    break;
            }
        }

        public override IEnumerator LoadDataCoroutine() {
            Data = new BaseData() {
                Items = new List<Pair>()
            };
            foreach (var item in _data.items) {
                var p = new Pair();
                // The sprite arrives through the callback; Drop takes the item's text and the Drag
                // field stays unset.
                yield return GlobalValues.GetImage(item.image, aSprite => { p.DragImage = aSprite; }, false);
                p.Drop = item.text;
                Data.Items.Add(p);
            }

            Data.Items.ShuffleInPlace();

            _itemIndex = 0;
            _corrects = 0;
            // Rounded down to whole rounds. For example, 10 items and 4 options give 8, and the 2
            // extra items are left out; rounds to retry are queued before them.
            _total = (Data.Items.Count / OptionObjects.Length) * OptionObjects.Length;
            SetMaxScore(_total);
            LoadItems();
            StartCoroutine(StartGame());
        }

        void LoadItems() {
            var opts = OptionObjects.Select(o => o.GetComponentInChildren<DNDGOption>());

            // Shuffling the slots means their positions no longer follow option order in each
            // round.
            Drops.ShuffleInPlace();

            // Option i and slot i get the same item, so a slot is right when it holds the option
            // whose Index equals its Answer; each option dealt advances _itemIndex by one.
            for (int i = 0; i < opts.Count(); i++) {
                var opt = opts.ElementAt(i);

                opt.Image.sprite = Data.Items[_itemIndex].DragImage;
                opt.Index = i;

                var drop = Drops[i];

                drop.SetContent(Data.Items[_itemIndex].Drop);
                drop.Answer = i;

                _itemIndex++;
            }
        }


        void OnDrop(Drag aDrag, Drop aDrop) {
            #region check UI

            // Grading waits until no Drop is Available.
            foreach (var drop in Drops) {
                var cDrop = drop.GetComponent<Drop>();
                if (cDrop.Available) return;
            }

            #endregion

            int corrects = 0;
            for (int i = 0; i < Drops.Length; i++) {
                // Every mismatched slot registers its own wrong answer, so one round can register
                // several.
                var opt = Drops[i].GetComponent<Drop>().CurrentDrag.GetComponent<DNDGOption>();
                if (Drops[i].Answer == opt.Index) {
                    Drops[i].Correct();
                    corrects++;
                }
                else {
                    RegisterWrongAnswer();
                    Drops[i].Wrong();
                }
            }

            // For example, with 4 slots and _itemIndex 8, items 4 to 7 belong to this round; each
            // counts as a retry answer if it was requeued before, else as a right answer.
            if (corrects >= Drops.Length) {
                _corrects += corrects;
                for (int i = 0; i < Drops.Length; i++) {
                    if (Data.Items[_itemIndex - Drops.Length + i].retry) RegisterRetryAnswer();
                    else RegisterRightAnswer();
                }
            }
            else {
                var restart = new List<Pair>();
                for (int i = 0; i < Drops.Length; i++) {
                    // On any mistake, all of the round's items are flagged retry, reshuffled and
                    // inserted at _total. With _total 8, they become items 8 to 11, ahead of any
                    // leftover items, and _total grows to 12.
                    var restartItem = Data.Items[_itemIndex - Drops.Length + i];
                    restartItem.retry = true;
                    restart.Add(restartItem);
                }

                restart.ShuffleInPlace();
                Data.Items.InsertRange(_total, restart);

                _total += restart.Count;
            }

            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(corrects >= Drops.Length);

            // When the dealt items reach the total, the game ends; otherwise, the next round loads
            // after a pause.
            if (_itemIndex >= _total) {
                SetState(GameManager.State.EndGame);
            }
            else {
                StartCoroutine(Reload());
            }
        }

        private IEnumerator Reload() {
            // The pause keeps the coloured slots and feedback visible before the next batch is
            // dealt and reset.
            yield return new WaitForSeconds(2f);
            LoadItems();
            initGame();
        }

        /// <summary>
        /// Moves each drag back to its option's origin, restores slot colours and resets the
        /// DragAndDrop component's drags.
        /// </summary>
        private void initGame() {
            foreach (var t in OptionObjects) {
                t.GetComponentInChildren<Drag>().transform.localPosition = Vector3.zero;
            }

            foreach (var drop in Drops) {
                drop.Restore();
            }

            dnd.ResetDrags();
        }

        #endregion
    }
}

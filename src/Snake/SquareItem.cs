/*
 * Drives the look of one grid cell sprite and its child overlays: line, lock, hint and hole. The
 * static helpers take a GameObject and skip it when it is null or has no SquareItem. Otherwise
 * they forward to the instance method, so callers can pass grid slots that may be empty. Start and
 * end cells get their color set and then frozen through isItemColorLocked. After that, SetColor
 * calls, including those made by EnableLock, leave the color unchanged. Line sprites and hint
 * sprites come from shared sprite lookups keyed by ItemType.
 */
using UnityEngine;
using DG.Tweening;

namespace UnrollBall
{
    public class SquareItem : MonoBehaviour
    {
        public ItemType itemType;
        public GameObject lineObj;
        public GameObject lockObj;
        public GameObject hintObj;
        public GameObject holeObj;

        public Color startColor;
        public Color endColor;
        public Color hintColor;
        public Color normalColor;
        public Color lockColor;

        public Sprite startLockSprite;

        /// <summary>
        /// Set only by SetupStart and SetupEnd and never cleared here, so a start or end cell keeps
        /// its color for the life of the object.
        /// </summary>
        private bool isItemColorLocked;
        /// <summary>
        /// Records whether a color was applied before Start runs, so a static setup call made right
        /// after spawning is not overwritten by normalColor.
        /// </summary>
        private bool itemColorExist;

        void Start ()
        {
            // Overlays stack above the base sprite in a fixed order: lock at +1, line at +2, hint
            // at +3, hole at +4. With a base order of 10, the hole draws at 14, over everything
            // else.
            var spriteRenderer = GetComponent<SpriteRenderer> ();
            var sortOrder = spriteRenderer.sortingOrder;
            lockObj.GetComponent<SpriteRenderer> ().sortingOrder = sortOrder + 1;
            lineObj.GetComponent<SpriteRenderer> ().sortingOrder = sortOrder + 2;
            hintObj.GetComponent<SpriteRenderer> ().sortingOrder = sortOrder + 3;
            holeObj.GetComponent<SpriteRenderer> ().sortingOrder = sortOrder + 4;
            if (!itemColorExist) {
                SetColor (normalColor);
            }
        }

        public void SetColor (Color color)
        {
            if (isItemColorLocked) {
                return;
            }
            GetComponent<SpriteRenderer> ().color = color;
            itemColorExist = true;
        }

        public static void SetColor (GameObject obj, Color color)
        {
            if (obj != null) {
                var item = obj.GetComponent<SquareItem> ();
                if (item != null) {
                    item.SetColor (color);
                }
            }
        }

        public static void SetupStart (GameObject obj)
        {
            if (obj != null) {
                var item = obj.GetComponent<SquareItem> ();
                if (item != null) {
                    // The color is applied before the lock flag is set; in the reverse order this
                    // SetColor would be ignored.
                    item.SetColor (item.startColor);
                    item.isItemColorLocked = true;
                    // Only swaps the lock sprite. The lock object itself is shown later by
                    // EnableLock, which still toggles it even though the color stays frozen.
                    item.EnableLockForStart ();
                }
            }
        }

        public static void SetupEnd (GameObject obj)
        {
            if (obj != null) {
                var item = obj.GetComponent<SquareItem> ();
                if (item != null) {
                    item.SetColor (item.endColor);
                    item.isItemColorLocked = true;
                    item.EnableLockForStart ();
                    item.EnableHole ();
                }
            }
        }

        public void SetItemType (ItemType type)
        {
            itemType = type;
            // PlaceHolder cells hide the line overlay instead of asking for a sprite.
            if (type == ItemType.PlaceHolder) {
                lineObj.SetActive (false);
            } else {
                lineObj.SetActive (true);
                lineObj.GetComponent<SpriteRenderer> ().sprite = ItemSpriteHelper.instance.GetSprite (type);
            }
        }

        public static void SetItemType (GameObject obj, ItemType type)
        {
            if (obj != null) {
                var item = obj.GetComponent<SquareItem> ();
                if (item != null) {
                    item.SetItemType (type);
                }
            }
        }

        public void EnableLock (bool enable)
        {
            lockObj.SetActive (enable);
            if (enable) {
                SetColor (lockColor);
            } else {
                SetColor (normalColor);
            }
        }

        public static void EnableLock (GameObject obj, bool enable)
        {
            if (obj != null) {
                var item = obj.GetComponent<SquareItem> ();
                if (item != null) {
                    item.EnableLock (enable);
                }
            }
        }

        public void ShowHint (ItemType type)
        {
            // Clearing the base sprite leaves only the hint overlay visible for this cell.
            gameObject.GetComponent<SpriteRenderer> ().sprite = null;
            hintObj.SetActive (true);
            var renderer = hintObj.GetComponent<SpriteRenderer> ();
            renderer.sprite = ItemHintSprites.instance.GetSprite (type);
            renderer.color = hintColor;
            StartHintAnim ();
        }

        public static void ShowHint (GameObject obj, ItemType type)
        {
            if (obj != null) {
                var item = obj.GetComponent<SquareItem> ();
                if (item != null) {
                    item.ShowHint (type);
                }
            }
        }

        public void StartHintAnim ()
        {
            var renderer = hintObj.GetComponent<SpriteRenderer> ();
            // Fades the hint alpha to 0.1 over 0.7 seconds and back again, linearly. A loop count
            // of -1 repeats it without end.
            renderer.DOFade (0.1f, 0.7f).SetEase (Ease.Linear).SetLoops (-1,LoopType.Yoyo);
        }

        public void EnableLockForStart ()
        {
            lockObj.GetComponent<SpriteRenderer> ().sprite = startLockSprite;
        }

        public void EnableHole ()
        {
            holeObj.SetActive (true);
        }

    }
}

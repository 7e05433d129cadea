/*
 * One cell of the board: it keeps its color, sorting order and grid point, and shows a shadow only
 * when it points left. It swaps in lock sprites when locked and plays a small bounce for the
 * success wave.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace Kami
{
    public class KamiItem : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        public SpriteRenderer shadow;

        public Sprite normalSprite;
        public Sprite lockSprite;
        //灰色方块
        public Sprite lockShadowSprite;


        public void SetSpriteColor(Color color)
        {
            OriginalColor = color;
            spriteRenderer.color = color;
        }

        public Color OriginalColor { get; set; }

        public int SortingOrder
        {
            get
            {
                return spriteRenderer.sortingOrder;
            }
            set
            {
                spriteRenderer.sortingOrder = value;
            }
        }

        /*坐标点，用于查找附近元素*/
        public Point Point { get; set; }
        /*是否为半个三角形*/
        public bool IsHalfTriangle { get; set; }
        /// <summary>
        /// Half triangles point left on odd x columns; other items point left when their rotation
        /// is exactly zero.
        /// </summary>
        public bool IsPointToLeft
        {
            get
            {
                if (IsHalfTriangle)
                {
                    return Point.x % 2 != 0;
                }
                else
                {
                    return gameObject.transform.eulerAngles == Vector3.zero;
                }
            }
        }

        //设置是否显示阴影
        public void SetShadowEnable(bool enable)
        {
            shadow.enabled = enable;
            // The shadow is drawn one sorting step above the item sprite.
            shadow.sortingOrder = SortingOrder + 1;
        }

        /// <summary>
        /// A left-pointing item gets the gray shadow sprite and loses its separate shadow; other
        /// items only swap to the lock sprite.
        /// </summary>
        public void LockItem()
        {
            IsItemLocked = true;
            if (IsPointToLeft)
            {
                SetShadowEnable(false);
                spriteRenderer.sprite = lockShadowSprite;
            }
            else
            {
                spriteRenderer.sprite = lockSprite;
            }
        }

        public void ResetItem()
        {
            spriteRenderer.sprite = normalSprite;
            RefreshShadow();
            IsItemLocked = false;
        }


        /*刷新阴影位置，如果不在左边则没有阴影，调用该函数的时机，1.颜色更新之后，2.禁用之后，3.解封之后*/
        public void RefreshShadow()
        {
            SetShadowEnable(IsPointToLeft);
        }

        public void ShowSuccessAnim(float delay, float duration)
        {
            // Locked items stay still during the success wave.
            if (IsItemLocked)
            {
                return;
            }
            StartCoroutine(SuccessAnim(delay, duration));
        }

        private IEnumerator SuccessAnim(float delay, float duration)
        {
            yield return new WaitForSeconds(delay);
            
            // Items with a visible shadow rise 0.04, others 0.08; with a duration of 0.4, each
            // half of the up-and-down move takes 0.2 s.
            float yDistance;
            if (HasShadow)
            {
                yDistance = 0.04f;
            }
            else
            {
                yDistance = 0.08f;
            }
            
            float animDuration = duration / 2;
            Sequence seq = DOTween.Sequence();

            
            // Read after the delay, so the item returns to where it stood when the bounce began.
            float oriY = transform.position.y;
            seq.Append(transform.DOMoveY(oriY+ yDistance, animDuration, false));
            seq.Append(transform.DOMoveY(oriY, animDuration, false));
        }

        public bool IsItemLocked { get; set; }
        public bool HasShadow { get { return shadow.enabled; } }
    }
}

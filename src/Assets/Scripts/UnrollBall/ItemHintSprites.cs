/*
 * Loads a hint sprite for each item sprite, by the same name from a Resources folder, so
 * hintSprites lines up index for index with ItemSpriteHelper.itemSprites. GetSprite maps an
 * ItemType to index type minus one, and PlaceHolder gets null.
 */
using UnityEngine;

namespace UnrollBall {
    public class ItemHintSprites : MonoBehaviour {

        [HideInInspector]
        public Sprite[] hintSprites;

        public ItemSpriteHelper itemSpriteHelper;
        public static ItemHintSprites instance;

        private void Awake( ) {
            instance = this;
        }

        private void Start( ) {
            int length = itemSpriteHelper.itemSprites.Length;
            hintSprites = new Sprite[length];
            for(int i = 0; i < length; i++) {
                hintSprites[i] = LoadSprite(itemSpriteHelper.itemSprites[i].name);
            }
        }

        public Sprite GetSprite(ItemType type) {
            if(type == ItemType.PlaceHolder) {
                return null;
            }
            int index = (int)type - 1;
            return hintSprites[index];
        }

        private Sprite LoadSprite(string name) {
            return Resources.Load<Sprite>("UnrollBall_Hint/" + name);
        }

    }
}

/*
 * Returns item sprites by ItemType, at index type minus one, with null for PlaceHolder.
 */
using UnityEngine;

namespace UnrollBall {
	public class ItemSpriteHelper : MonoBehaviour {

		[HideInInspector]
		public Sprite[] itemSprites;

		public static ItemSpriteHelper instance;
		private void Awake() {
			instance = this;
		}

		public Sprite GetSprite(ItemType type) {
			if(type == ItemType.PlaceHolder) {
				return null;
			}
			int index = (int)type - 1;
			return itemSprites[index];
		}
	}

}

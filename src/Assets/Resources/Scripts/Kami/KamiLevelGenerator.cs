/*
 * Level editing board: outside Mode 1, clicking or dragging paints items with the current color,
 * while Mode 1 plays as the normal game. Step changes are reported through usetStepAction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using Hyper;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;

namespace Kami
{
    public class KamiLevelGenerator : BaseKamiGame
    {
        public Action<int> usetStepAction;

        protected override void Start()
        {
            base.Start();

        }

        protected override void Update()
        {
            // Input over UI or an active IMGUI control is ignored, so menu clicks do not paint the
            // board.
            if (EventSystem.current.IsPointerOverGameObject() || GUIUtility.hotControl != 0)
            {
                return;
            }
            if (Mode == 1)
            {
                base.Update();
            }
            else if (Input.GetMouseButtonDown(0))
            {
                // The press frame and every held frame both paint, so dragging colors each item
                // under the pointer on those frames.
                KamiItem item = FindTouchedKamiItem();
                if (item != null)
                {
                    item.SetSpriteColor(CurrentColor);
                }
            }
            else if (Input.GetMouseButton(0))
            {
                KamiItem item = FindTouchedKamiItem();
                if (item != null)
                {
                    item.SetSpriteColor(CurrentColor);
                }
            }
        }

        //强行颜色填充
        public void FillKamiWithColor(Color color)
        {
            // Clears recorded steps before painting, so a refill starts a fresh recording.
            ClearUserStep();
            FillItemWithColor(color);
        }

        //区分可选择颜色与设置颜色的模式
        public int Mode { get; set; }

        protected override void OnUserStepChanged(int stepCount)
        {
            base.OnUserStepChanged(stepCount);
            if (usetStepAction != null)
            {
                usetStepAction(stepCount);
            }
        }

        /// <summary>
        /// Returns a new list, so adding or removing entries does not change the recorded steps.
        /// </summary>
        public List<KamiUserStep> GetUserSteps()
        {
            List<KamiUserStep> list = new List<KamiUserStep>();
            foreach (KamiUserStep step in userSteps)
            {
                list.Add(step);
            }
            return list;
        }
    }

}

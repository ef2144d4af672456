/*
 * Handles the central popup shown for a planet that is not the player's. It uses its own prefab
 * and can only close. Button 3 on the controller, or index 4 in ButtonPressed, closes it when the
 * flow controller allows.
 */
using UnityEngine;
using System;

namespace Relativity
{
    public class CentralWheelPopupOther :	Popup
    {
        public CentralWheelPopupOther()
        {

        }
	
        public static bool	startInactive = false;
	
        public override UnityEngine.GameObject	GetPrefab()
        {
            return UIPrefabReference.Instance.CentralPopup_NonePlayer;
        }

        public override bool	StartInactive()
        {
            return startInactive;
        }

        public override void AddToScene()
        {
            base.AddToScene();
        }

        /// <summary>
        /// Only index 4 on a looked-at planet does anything. It destroys and clears the wheel when
        /// no child popup is open.
        /// </summary>
        void ButtonPressed(int index)
        {
            if (game.MainScreen.LookAtObject.Object.Type == RelativityObject.ObjectType_Planet)
            {
                switch(index)
                {					
                case 4:		// next menu back
                    if (nextPopup == null)
                    {
                        if (game.CurrentFlowController.ActionAllowed(FlowController.Action_CloseMenu, FlowController.Area_CentralWheel) == true)
                        {
                            SoundManager.The().PlaySFX(SoundManager.SFX_CLOSE);

                            game.MainScreen.CentralWheelMenu.Destroy(false);
                            game.MainScreen.CentralWheelMenu = null;
                        }
                        else
                        {
                            SoundManager.The().PlaySFX(SoundManager.SFX_NEGATIVE);
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// An allowed close clears the screen reference and returns false. Anything else goes to
        /// the base handler.
        /// </summary>
        public override bool	PassButtonPress(int button, float gameTime)
        {
            if (button == 3 && nextPopup == null)
            {
                if (game.CurrentFlowController.ActionAllowed(FlowController.Action_CloseMenu, FlowController.Area_CentralWheel) == true)
                {
                    SoundManager.The().PlaySFX(SoundManager.SFX_CLOSE);

                    game.MainScreen.CentralWheelMenu = null;
                    return false;
                }
                else
                {
                    SoundManager.The().PlaySFX(SoundManager.SFX_NEGATIVE);
                }
            }
            return base.PassButtonPress(button, gameTime);
        }

        public override void	UpdatePopupContents()
        {
            base.UpdatePopupContents();
        }


    }
}

using UnityEngine;
using System;

namespace Relativity
{
    /// <summary>
    /// Radial menu for planets the player does not own; only the close button is handled.
    /// </summary>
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

        /// <summary>
        /// No click callback is hooked here, so ButtonPressed is not reached from this class.
        /// </summary>
        public override void AddToScene()
        {
            base.AddToScene();
        }

        void ButtonPressed(int index)
        {
            if (game.MainScreen.LookAtObject.Object.Type == 1)
            {
                switch(index)
                {					
                case 4:		// next menu back
                    if (nextPopup == null)
                    {
                        if (game.CurrentFlowController.ActionAllowed(2, 1) == true)
                        {
                            SoundManager.The().PlaySFX(11);

                            game.MainScreen.CentralWheelMenu.Destroy(false);
                            game.MainScreen.CentralWheelMenu = null;
                        }
                        else
                        {
                            SoundManager.The().PlaySFX(5);
                        }
                    }
                    break;
                }
            }
        }

        public override bool	PassButtonPress(int button, float gameTime)
        {
            if (button == 3 && nextPopup == null)
            {
                if (game.CurrentFlowController.ActionAllowed(2, 1) == true)
                {
                    SoundManager.The().PlaySFX(11);

                    game.MainScreen.CentralWheelMenu = null;
                    return false;
                }
                else
                {
                    SoundManager.The().PlaySFX(5);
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

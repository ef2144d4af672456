using UnityEngine;
using System;

namespace Relativity
{
    /// <summary>
    /// Radial menu shown for the player's planet, opening the ship, invention, build and weapon
    /// menus.
    /// </summary>
    public class CentralWheelPopup : Popup
    {
        public CentralWheelPopup()
        {

        }
	
        /// <summary>
        /// Static, so it is shared by every wheel instance.
        /// </summary>
        public static bool	startInactive = false;
	
        public override UnityEngine.GameObject	GetPrefab()
        {
            return UIPrefabReference.Instance.CentralWheelMenu;
        }

        public override bool	StartInactive()
        {
            return startInactive;
        }

        public override void AddToScene()
        {
            base.AddToScene();
            // The click callback is hooked only when the base created a controller.
            if (controller != null)
            {
            ((CentralWheelPopupController)controller).buttonClicked =
                    new ButtonClickedDelegate(ButtonPressed);
            }
        }

        void ButtonPressed(int index)
        {
            // Buttons act only when the looked-at object has type 1, which is then cast to Planet.
            if (game.MainScreen.LookAtObject.Object.Type == 1)
            {
                Planet	planet = (Planet)game.MainScreen.LookAtObject.Object;
			
                switch(index)
                {
                case 0:		// ships
                    // Each submenu opens only if the flow controller allows the action; a refused
                    // one does nothing and plays no sound.
                    if (game.CurrentFlowController.ActionAllowed(1, 2) == true)
                    {
                        SoundManager.The().PlaySFX(10);

                        ShipSelectionPopup		popup = new ShipSelectionPopup(planet, 10);
                        popup.SetCentreAndMargin(200, 130);
                        popup.FillList();
                        // Each submenu is linked both ways, as NextPopup here and PreviousPopup on
                        // it, so its back button can return to this wheel.
                        NextPopup = popup;
                        popup.PreviousPopup = this;
                        game.CurrentFlowController.MenuOpened(popup);
                        Priralin.Log.Print("Planet: " + planet);
                    }
                    break;

                case 1:
                    if (game.CurrentFlowController.ActionAllowed(1, 4) == true)
                    {
                        SoundManager.The().PlaySFX(10);

                        InventionSelectionPopup		popup = new InventionSelectionPopup(planet, 15);
                        popup.SetCentreAndMargin(200, 130);
                        popup.FillList();
                        nextPopup = popup;
                        popup.PreviousPopup = this;
                        game.CurrentFlowController.MenuOpened(popup);
                    }
                    break;

                case 2:
                    if (game.CurrentFlowController.ActionAllowed(1, 5) == true)
                    {
                        // The build menu plays its sound after opening rather than before.
                        BuildSelectionPopup		popup = new BuildSelectionPopup(planet, 15);
                        popup.SetCentreAndMargin(200, 130);
                        popup.FillList();
                        nextPopup = popup;
                        popup.PreviousPopup = this;
                        game.CurrentFlowController.MenuOpened(popup);
                        SoundManager.The().PlaySFX(10);
                    }
                    break;
                case 3:		// engineering (weapons)
                    if (game.CurrentFlowController.ActionAllowed(1, 3) == true)
                    {
                        SoundManager.The().PlaySFX(10);

                        WeaponSelectionPopup		popup = new WeaponSelectionPopup(planet, 15);
                        popup.SetCentreAndMargin(200, 130);
                        popup.FillList();
                        nextPopup = popup;
                        popup.PreviousPopup = this;
                        game.CurrentFlowController.MenuOpened(popup);
                    }
                    break;
                case 4:		// next menu back
                    // Closing is ignored while a submenu is open.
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
            // Button 3 closes the wheel only when no submenu is open; returning false tells the
            // caller to stop, and unlike button 4 it does not call Destroy here.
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

        /// <summary>
        /// Swallows all stick input.
        /// </summary>
        public override bool	PassThumbStick(float X, float Y, bool bRight, float gameTime)
        {
            return true;
        }

        public override void	UpdatePopupContents()
        {
            base.UpdatePopupContents();
        }


    }
}

/*
 * Handles the central wheel menu shown for a looked-at player planet. When the controller reports
 * a button click, ButtonPressed opens the ships, inventions, build or weapons menu for that
 * planet, or closes the wheel. Each action first asks the current flow controller whether it is
 * allowed. A refused close plays a negative sound instead.
 */
using UnityEngine;
using System;

namespace Relativity
{
    public class CentralWheelPopup : Popup
    {
        public CentralWheelPopup()
        {

        }
	
        /// <summary>
        /// Static, so the setting is shared by every instance of this popup.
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

        /// <summary>
        /// The click delegate is wired only after base.AddToScene, and only when a controller
        /// exists. Without a controller, clicks never reach ButtonPressed.
        /// </summary>
        public override void AddToScene()
        {
            base.AddToScene();
            if (controller != null)
            {
            ((CentralWheelPopupController)controller).buttonClicked =
                    new ButtonClickedDelegate(ButtonPressed);
            }
        }

        void ButtonPressed(int index)
        {
            // Buttons act only when the looked-at object is an ObjectType_Planet, which is then cast
            // to Planet.
            if (game.MainScreen.LookAtObject.Object.Type == RelativityObject.ObjectType_Planet)
            {
                Planet	planet = (Planet)game.MainScreen.LookAtObject.Object;
			
                switch(index)
                {
                // Each menu case follows the same steps. It builds the popup for this planet, sets
                // its layout, fills its list and links it both ways with this wheel. It then tells
                // the flow controller a menu opened. The ships list takes 10 lines; the other
                // menus take 15.
                case 0:		// ships
                    if (game.CurrentFlowController.ActionAllowed(FlowController.Action_OpenMenu, FlowController.Area_ShipsMenu) == true)
                    {
                        SoundManager.The().PlaySFX(SoundManager.SFX_OPEN);

                        ShipSelectionPopup		popup = new ShipSelectionPopup(planet, 10);
                        popup.SetCentreAndMargin(200, 130);
                        popup.FillList();
                        NextPopup = popup;
                        popup.PreviousPopup = this;
                        game.CurrentFlowController.MenuOpened(popup);
                        Priralin.Log.Print("Planet: " + planet);
                    }
                    break;

                case 1:
                    if (game.CurrentFlowController.ActionAllowed(FlowController.Action_OpenMenu, FlowController.Area_InventionsMenu) == true)
                    {
                        SoundManager.The().PlaySFX(SoundManager.SFX_OPEN);

                        InventionSelectionPopup		popup = new InventionSelectionPopup(planet, 15);
                        popup.SetCentreAndMargin(200, 130);
                        popup.FillList();
                        nextPopup = popup;
                        popup.PreviousPopup = this;
                        game.CurrentFlowController.MenuOpened(popup);
                    }
                    break;

                case 2:
                    if (game.CurrentFlowController.ActionAllowed(FlowController.Action_OpenMenu, FlowController.Area_BuildMenu) == true)
                    {
                        BuildSelectionPopup		popup = new BuildSelectionPopup(planet, 15);
                        popup.SetCentreAndMargin(200, 130);
                        popup.FillList();
                        nextPopup = popup;
                        popup.PreviousPopup = this;
                        game.CurrentFlowController.MenuOpened(popup);
                        SoundManager.The().PlaySFX(SoundManager.SFX_OPEN);
                    }
                    break;
                case 3:		// engineering (weapons)
                    if (game.CurrentFlowController.ActionAllowed(FlowController.Action_OpenMenu, FlowController.Area_WeaponsMenu) == true)
                    {
                        SoundManager.The().PlaySFX(SoundManager.SFX_OPEN);

                        WeaponSelectionPopup		popup = new WeaponSelectionPopup(planet, 15);
                        popup.SetCentreAndMargin(200, 130);
                        popup.FillList();
                        nextPopup = popup;
                        popup.PreviousPopup = this;
                        game.CurrentFlowController.MenuOpened(popup);
                    }
                    break;
                // Closes the wheel only when no child menu is open. It destroys the popup and then
                // clears the screen's reference to it.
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

        public override bool	PassButtonPress(int button, float gameTime)
        {
            // Button 3 with no child menu open is a close request. When it is allowed, the screen
            // reference is cleared and false is returned without calling the base class or
            // Destroy. Every other button, and a refused close, falls through to the base handler.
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

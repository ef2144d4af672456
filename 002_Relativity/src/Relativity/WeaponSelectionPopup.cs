using UnityEngine;

namespace Relativity
{
    /// <summary>
    /// Popup listing the spacetime weapons stored on the player's planet (wave, bomb, wormhole
    /// device). Using one takes it from the planet's store and launches it as a ship under the
    /// player's control, docked at the planet until it is flown off or fired.
    /// </summary>
    public class WeaponSelectionPopup : WheelMenuPopup
    {
        int[]		weaponIdxs;

        public WeaponSelectionPopup(Planet plan, int max) : base(plan, max, FlowController.Area_WeaponsMenu)
        {
            weaponIdxs = new int[max];
        }

        public Planet			Planet
        {
            get
            {
                return planet;
            }
            set
            {
                planet = value;
            }
        }

        public override UnityEngine.GameObject	GetPrefab()
        {
            return UIPrefabReference.Instance.WeaponMenu;
        }

        /// <summary>
        /// One line per weapon the planet holds at least one of, named by its build, in the order
        /// wave, bomb, wormhole device.
        /// </summary>
        public override void	FillList()
        {
            numSelections = 0;
            PlayerPlanet	plyPlanet = planet.PlayerPlanet;
            if (plyPlanet == null)
            {
                return;
            }

            if (plyPlanet.NumSpaceTimeWaves > 0)
            {
                AddWeapon(RelativityGame.Build_SpaceTimeWave1);
            }
            if (plyPlanet.NumSpaceTimeBombs > 0)
            {
                AddWeapon(RelativityGame.Build_Superwormhole1);
            }
            if (plyPlanet.NumWormholes > 0)
            {
                AddWeapon(RelativityGame.Build_Wormhole);
            }

            if (currentSelected >= numSelections)
            {
                currentSelected = numSelections - 1;
            }

            ((WeaponsPopupController)controller).SetWeapons(numSelections, lines, weaponIdxs);
        }

        void		AddWeapon(int buildId)
        {
            lines[numSelections] = game.Builds[buildId].ShortName;
            weaponIdxs[numSelections++] = buildId;
        }

        /// <summary>
        /// Button 0 uses the selected weapon, if the flow controller allows a launch from this
        /// menu: a ship of the weapon's type is docked at the planet and launched under control,
        /// which closes the menus.
        /// </summary>
        public override bool	PassButtonPress(int button, float gameTime)
        {
            PlayerPlanet	plyPlanet = planet.PlayerPlanet;
            if (button == 0 && plyPlanet != null && currentSelected >= 0 && currentSelected < numSelections
                && game.CurrentFlowController.ActionAllowed(FlowController.Action_LaunchShip, FlowController.Area_WeaponsMenu))
            {
                Ship	ship = new Ship();
                int		buildId = weaponIdxs[currentSelected];
                if (buildId == RelativityGame.Build_SpaceTimeWave1)
                {
                    ship.ShipType = Ship.ShipType_Wave;
                    plyPlanet.NumSpaceTimeWaves--;
                }
                else if (buildId == RelativityGame.Build_Superwormhole1)
                {
                    ship.ShipType = Ship.ShipType_Bomb;
                    plyPlanet.NumSpaceTimeBombs--;
                }
                else
                {
                    ship.ShipType = Ship.ShipType_Wormhole;
                    plyPlanet.NumWormholes--;
                }
                ship.LoadRelativityContent();
                planet.AddDockedShip(ship);
                game.MainScreen.LaunchShip(ship);
            }
            return true;
        }

        public override void AddToScene()
        {
            base.AddToScene();
            ((WeaponsPopupController)controller).popup = this;
        }
    }
}

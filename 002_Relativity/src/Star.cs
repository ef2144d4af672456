/*
 * Represents a fixed, massive body that keeps a list of its planets and spins at a random rate.
 * Each update sizes its light from the farthest orbit and points ForwardsDirection along its
 * rotation angle.
 */
using System;
using UnityEngine;

	
	public class Star:RelativityObject
	{
		/// <summary>
		/// Capacity of starPlanets; AddPlanet ignores any planet beyond it.
		/// </summary>
		public const int MAX_STAR_PLANETS = Planet.NO_PLANETS-1;
		protected int numStarPlanets;
		
		
		protected int firstHabitable;
		protected int numHabitable;
		
		protected Planet[] starPlanets = new Planet[MAX_STAR_PLANETS];
		
		public const float MIN_LIGHT_RADIUS = 100.0f;
		public const float LIGHT_RADIUS_BUFFER = 20.0f;
		
		public float rotationAngle;
		public float rotationSpeed;
		
		public const float MAX_ROTATE_SPEED = 0.8f;
		
		public Star()
		{
			
			// Doesn't travel quite so quickly in spacetime
			speedModifier = 0.05f;
			Mass = 50.0f;
			Type = ObjectType_Star;
			
			numStarPlanets = 0;
			numHabitable = 0;
			firstHabitable = 0;
			
			IsFixed = true;
			
			rotationAngle = 0;
			// Uniform in [-0.8, 0.8) radians per unit of game time, so stars can spin either way.
			rotationSpeed = -MAX_ROTATE_SPEED + (float)game.GeneralRandom.NextDouble()*2.0f*MAX_ROTATE_SPEED;
			
			// Make the star effect planets at long distances
			maxEffectZoom = 1000.0f;
			falloffZoom = 1000.0f;
			
		}

		public int NumStarPlanets
		{
			get{return numStarPlanets;}
			set
			{
				numStarPlanets = value;
			}
		}
		
		public int NumHabitable
		{
			get{return numHabitable;}
			set{numHabitable = value;}
		}
		
		public int FirstHabitable
		{
			get{return firstHabitable;}
			set{firstHabitable = value;}
		}
		
		public Planet[] StarPlanets
		{
			get{return starPlanets;}
			set{starPlanets = value;}
		}
		
		public void AddPlanet(Planet plan)
		{
			// Past capacity the planet is dropped silently and gets no link back to this star.
			if(numStarPlanets < MAX_STAR_PLANETS)
			{
				plan.PlanetStar = new ObjectLink(this);
				starPlanets[numStarPlanets] = plan;
				numStarPlanets++;
			}
		}
		
		public void UpdateRotation(float time)
		{
			rotationAngle += rotationSpeed * time;
			
			
			// The angle is kept within -PI to PI whichever way the star turns.
			while(rotationAngle > Mathf.PI)
			{
				rotationAngle -= 2*Mathf.PI;
			}
			while(rotationAngle < -Mathf.PI)
			{
				rotationAngle += 2*Mathf.PI;
			}
			
			
			float x = Mathf.Cos(rotationAngle);
			float z = Mathf.Sin(rotationAngle);
			
			ForwardsDirection = new Vector2(x,z);
		}
		
		
		public override Color GetMapColor()
		{
			return new Color(0.7f, 0.7f, 0.0f, 0.4f);
		}
		
		public override void Update(RelativityObject objectListHead,float gameTime)
		{
			// Light reaches 20 units past the farthest orbit but never less than 100; orbits of 50
			// and 95 give 115.
			float lightRadiusCalc = MIN_LIGHT_RADIUS;
			
			for(int i=0;i<numStarPlanets;i++)
			{
				float orbDist = starPlanets[i].OrbitalDist + LIGHT_RADIUS_BUFFER;
				
				if(orbDist > lightRadiusCalc)
				{
					lightRadiusCalc = orbDist;
				}
			}
			
			if(renderObj != null)
			{
				RenderObject_Star renderStar = (RenderObject_Star)renderObj;
			
				renderStar.SetLightRange(lightRadiusCalc);
			}
			
			
			
			UpdateRotation(gameTime);
			
			base.Update(objectListHead,gameTime);
		}
		
		protected override RenderObject CreateRenderObject()
		{
			RenderObject_Star rend = new RenderObject_Star(this);

			// 250 is the light range until the first Update recalculates it.
			rend.SetLightRange(250.0f);

			return rend;
		}
	}

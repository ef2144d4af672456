/*
 * Models a ripple in the spacetime height field, which ModifyGrid adds into the continuum's height
 * array. A forwards wave is a patch centred on the object's position, aligned with its velocity
 * and rippling along it. An outwards wave is a ring whose radius wWidth grows by spreadSpeed per
 * second until it passes maxSpread, when the wave destroys itself. Setup must run after Velocity
 * and Position are set, since it derives the axes and effect box from them. Amplitude is
 * strengthAtCentre, scaled by the human owner's research and by waveDamp, which nearby wormholes
 * reduce in InCheckRadius.
 */
using System;
using System.IO;
using System.Globalization;
using UnityEngine;


	
	public class SpaceTimeWave:RelativityObject
	{
		public const int WaveType_Forwards = 1;
		public const int WaveType_Outwards = 2;
		
		/// <summary>
		/// Forwards: half-extent along direction and the half-size of the effect box. Outwards:
		/// half-thickness of the ring band.
		/// </summary>
		protected float wLength;
		/// <summary>
		/// Forwards: half-extent across the direction. Outwards: the current ring radius, reset to
		/// 0 by Setup and grown in Update.
		/// </summary>
		protected float wWidth;
		protected float strengthAtCentre;
		/// <summary>
		/// Divisor of the cosine argument, so one ripple spans 2π·waveLength units; the default 8
		/// gives about 50.3.
		/// </summary>
		protected float waveLength;
		
		protected Vector2 direction;
		protected Vector2 tangent;
		
		protected float maxSpread;
		protected float spreadSpeed;
		/// <summary>
		/// Once an outwards ring is wider than this, its amplitude scales by spreadDropoffBasis /
		/// wWidth, e.g. 45 / 90 = 0.5 at radius 90.
		/// </summary>
		protected float spreadDropoffBasis;
		
		protected int waveType;
		
		public SpaceTimeWave()
		{
			wLength = 90.0f;
			wWidth = 78.0f;
			strengthAtCentre = 16.0f;
			spreadDropoffBasis = 45.0f;
			waveLength = 8.0f;
			
			type = ObjectType_Wave;
			
			waveType = WaveType_Forwards;
			
			spreadSpeed = 20.0f;
			maxSpread = 800.0f;
			checkRadius = 400.0f;
		}
		
		public float StrengthAtCentre
		{
			get
			{
				return strengthAtCentre;
			}
			set
			{
				strengthAtCentre = value;
			}
		}
		
		public int WaveType
		{
			get
			{
				return waveType;
			}
			set
			{
				waveType = value;
			}
		}
		
		
		public float WWidth
		{
			get{return wWidth;}
			set{wWidth = value;}
		}
		
		public override Color GetMapColor()
		{
			return new Color(1.0f, 0.5f, 0.0f, 1.0f);
		}
		
	
		public override void SaveObjectData(StringWriter sw)
		{
			// Fields are written in a fixed order that LoadObjectData reads back line for line, so
			// changing one means changing the other.
			base.SaveObjectData(sw);
			
			HelperFunctions.Write(sw, wLength);
			HelperFunctions.Write(sw, wWidth);
			HelperFunctions.Write(sw, strengthAtCentre);
			HelperFunctions.Write(sw, waveLength);
			
			HelperFunctions.Write(sw, direction);
			HelperFunctions.Write(sw, tangent);
			
			HelperFunctions.Write(sw, maxSpread);
			HelperFunctions.Write(sw, spreadSpeed);
			HelperFunctions.Write(sw, spreadDropoffBasis);
			
			HelperFunctions.Write(sw, waveType);
		}
		
		protected override RenderObject CreateRenderObject()
		{
			return null;
		}
		
		public override void LoadObjectData(TextReader sr)
		{
			base.LoadObjectData(sr);
			
			// Each scalar sits on its own line and is parsed with the invariant culture, so a
			// saved '.' decimal point reads back on any locale.
			string curLine = sr.ReadLine();
			wLength = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
			
			curLine = sr.ReadLine();
			wWidth = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
			
			curLine = sr.ReadLine();
			strengthAtCentre = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
			
			curLine = sr.ReadLine();
			waveLength = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
			
			direction = HelperFunctions.ReadVector2(sr);
			tangent = HelperFunctions.ReadVector2(sr);
			
			curLine = sr.ReadLine();
			maxSpread = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
			
			curLine = sr.ReadLine();
			spreadSpeed = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
			
			curLine = sr.ReadLine();
			spreadDropoffBasis = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
			
			curLine = sr.ReadLine();
			waveType = Convert.ToInt32(curLine);
		}
		
		public void Setup()
		{
			if(waveType == WaveType_Forwards)
			{
				direction = velocity;
				direction.Normalize();
				
				// The tangent is direction turned 90° anticlockwise, e.g. (1,0) gives (0,1), so
				// the two form the local axes that GetHeightModifier projects onto.
				tangent = new Vector2(-direction.y,direction.x);
				
				effectMin = position - new Vector2(wLength, wLength);
				effectMax = position + new Vector2(wLength, wLength);
			}
			else
			{
				// The effect box uses the starting wWidth before it is zeroed, so an outwards wave
				// starts as a point and grows from there.
				effectMin = position - new Vector2(wWidth, wWidth);
				effectMax = position + new Vector2(wWidth, wWidth);
				
				wWidth = 0.0f;
			}
		}
		

		public override void Update(RelativityObject objectListHead, float gameTime)
		{
			base.Update(objectListHead, gameTime);
			
			if(waveType == WaveType_Forwards)
			{
				effectMin = position - new Vector2(wLength, wLength);
				effectMax = position + new Vector2(wLength, wLength);
			}
			else
			{
				// The box uses the radius from before this frame's growth. At spreadSpeed 20 the
				// ring reaches maxSpread 800 after 40 seconds of game time and is destroyed.
				effectMin = position - new Vector2(wWidth, wWidth);
				effectMax = position + new Vector2(wWidth, wWidth);
				
				
				wWidth += gameTime * spreadSpeed;
				if(wWidth > maxSpread)
				{
					Destroy(false);
				}
			}
		}
		
		public float GetFinalStrength()
		{
			float modifiedStrength = strengthAtCentre;
			
			// Only the human god's waves are boosted: +20% per spacetime research level, capped at
			// double. Three levels give 1.6 and five or more give 2.0, so the default 16 tops out
			// at 32.
			if(ownerGod == God.GOD_HUMAN)
			{
				int researchLevel = game.Gods[ownerGod].CountSpacetimeResearch();
				
				float multiplier = 1.0f + 0.2f * researchLevel;
				
				if(multiplier > 2.0f)
				{
					multiplier = 2.0f;
				}
				
				modifiedStrength *= multiplier;
			
			}
			
			return modifiedStrength;
			
		}
		
		
		public override float GetProjectileHeightandGradientModifier(Vector2 Pos, ref Vector2 Gradient, Projectile OtherObject)
		{
			// The projectile is ignored, so projectiles feel this wave the same way as any other
			// height query.
			return GetHeightandGradientModifier(Pos, ref Gradient);
		}
		
		public override void InCheckRadius(RelativityObject Obj, float dist)
		{
			if(Obj.Type == ObjectType_Wormhole)
			{
				if(dist < Wormhole.MAX_DAMP_RADIUS)
				{
					
					// Inside FULL_DAMP_RADIUS the wave is scaled by MAX_DAMP_PERC. Between the two
					// radii dampFactor runs from 0 at MAX_DAMP_RADIUS to 1 at FULL_DAMP_RADIUS, so
					// the multiplier falls smoothly from 0.6 + MAX_DAMP_PERC to MAX_DAMP_PERC and
					// meets the inner case with no jump. Each application multiplies into
					// waveDamp.
					if(dist < Wormhole.FULL_DAMP_RADIUS)
					{
						float dampFactorMulti = Wormhole.MAX_DAMP_PERC;
						
						waveDamp *= dampFactorMulti;
					}
					else
					{
						float dampFactor = (Wormhole.MAX_DAMP_RADIUS-dist) / (Wormhole.MAX_DAMP_RADIUS-Wormhole.FULL_DAMP_RADIUS);
						
						float multi = 0.6f*(1.0f-dampFactor) + Wormhole.MAX_DAMP_PERC;
						
						waveDamp *= multi;
					}
					
					nearestEnemyObject = Obj;
					distToObject = dist;
					
					Wormhole wh = (Wormhole) Obj;
					
					// Marks the wormhole as calming waves for this wave's owner.
					wh.calmingWaves[ownerGod] = true;
				}
			}
		}
		
		
		public override float GetHeightModifier(Vector2 Pos)
		{
			float Mod = 0;
			float strength = GetFinalStrength();
			
			Vector2 relPos = Pos - position;
			
			if(waveType == WaveType_Outwards)
			{
				// Circular shockwave
				
				float distFromCentre = relPos.magnitude;
				
				// yFin is the distance from the ring's middle radius, wWidth - wLength. With
				// wWidth 200 and wLength 90 the peak is at radius 110 and the band spans radii 20
				// to 200, fading to 0 at both edges through xMod.
				float yFin = distFromCentre + wLength - wWidth;
				
				if(yFin < 0.0f)
				{
					yFin = -yFin;
				}
				
				if(yFin > wLength)
				{
					return 0.0f;
				}
				
				float angle = yFin/waveLength;
				
				float val = (float)Math.Cos(angle);
				
				float xMod = yFin / wLength;
				
				xMod = 1.0f-xMod;
				
				float spreadMod = 1.0f;
				
				if(wWidth > spreadDropoffBasis)
				{
					spreadMod = spreadDropoffBasis / wWidth;
				}
				
				
				Mod = strength * waveDamp * xMod * spreadMod * val;
			
			}
			else
			{
				
				// x and y are the point's coordinates along direction and tangent; points outside
				// the wLength by wWidth rectangle contribute nothing.
				float x = Vector2.Dot(relPos, direction);
				float y = Vector2.Dot(relPos, tangent);
				
				if(x > wLength || x < -wLength || y > wWidth || y < -wWidth)
				{
					return 0.0f;
				}
				
				float angle = x/waveLength;
				float val = (float)Math.Cos(angle);
				
				float xMod = x / wLength;
				float yMod = y / wWidth;
				
				// relDist is an elliptical falloff, 1 at the centre and 0 on the ellipse edge,
				// clamped so the rectangle's corners give 0. For x = 45, y = 0 with the defaults
				// and a non-human owner, relDist is 0.5 and cos(45/8) is about 0.79, so Mod is
				// about 6.3 times waveDamp.
				float relDist = (float)Math.Sqrt(xMod*xMod + yMod*yMod);
				
				if(relDist > 1.0f)
				{
					relDist = 1.0f;
				}
				
				relDist = 1.0f-relDist;
				
				
				
				Mod = val * relDist * strength * waveDamp;
			}
			
			return Mod;
		}
		
		public override void ModifyGrid(float[] heights, float xoffset, float zoffset, float gridSize)
		{
			int ix;
			int iy;
			
			int index = 0;
			
			Continuum cont = Continuum.The();
			
			int leftCalc = cont.GetCalcLeftGridSquares();
			int rightCalc = cont.GetCalcRightGridSquares();
			int upCalc = cont.GetCalcUpGridSquares();
			int downCalc = cont.GetCalcDownGridSquares();
			int leftSquares = cont.GetLeftGridSquares();
			int upSquares = cont.GetUpGridSquares();
			int width = cont.Xsize;
			
			// Visits only the window of squares the continuum asks to calculate, iy from -upCalc
			// to downCalc and ix from -leftCalc to rightCalc. It adds this wave's height, so
			// several objects accumulate in the same array.
			for(iy = -upCalc; iy <= downCalc; iy ++)
			{
				float yvalue = iy * gridSize + zoffset;
				
				for(ix = -leftCalc; ix <= rightCalc; ix ++)
				{
					// The array is row-major with Xsize entries per row, shifted by the left and
					// up square counts. For example, with leftSquares 10, upSquares 10 and width
					// 21, ix = -2 and iy = 3 give -2 + 10 + 13·21 = 281.
					index = ix + leftSquares + (iy+upSquares) * width;
					
					Vector2 approxPos = new Vector2(ix*gridSize+xoffset, yvalue);
					
					heights[index] += GetHeightModifier(approxPos);
				}
			}
		}
	}

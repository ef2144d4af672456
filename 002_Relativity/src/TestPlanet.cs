using System;
using UnityEngine;

    /*
	A simple demo class which I use to test loading objects
	from Unity
	*/

    public class TestPlanet    
	{
		//This variable stores the planet
		    private GameObject m_GameObject;

		//Constructor
		public TestPlanet()
			{
		//Load a planet from unity
            UnityEngine.Object planet = Resources.Load("planet");
			
			//If planet is not null (planet exists) instantiate it
				if (planet != null) {
				 //This creates the actual planet object
				m_GameObject = (GameObject) GameObject.Instantiate(planet);
                    // Logs the created instance to confirm that the "planet" resource loaded.
                    Debug.Log(m_GameObject);
               } else {
					Debug.LogError("Error creating planet");
				}
			}
			
		 /*Disables the planet */
		 public void Disable() {
			//Destroy the object
			UnityEngine.Object.Destroy(m_GameObject);

			// Destroy is deferred by Unity, so the object may still exist for the rest of this
			// frame.
			Debug.Log("Disabling planet");
		}
		
		/* This method can be called to change the planet */
		public void Update() {
			//Move the position of the planet by 0.1
            m_GameObject.transform.position += new Vector3(0.1f, 0, 0);
		}
		
		/* Get the planet transform */
		public Transform GetTransform() {
			return m_GameObject.transform;
		}
		
	}

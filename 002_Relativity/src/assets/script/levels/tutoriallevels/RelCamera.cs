/*
 * Holds a camera's position, look-at point, projection matrix and view matrix as plain read/write
 * properties. Nothing here ties them together: the matrices stay at default Matrix4x4 values (all
 * zeros) until a caller assigns them, and nothing derives them from the position or look-at point.
 */
using UnityEngine;

namespace assets.script.levels.tutoriallevels
{
	//--------------------------------------------------------------------------

	public class RelCamera
    {
        private Vector3	cameraPosition   = new Vector3(  0.0f,  0.0f,  0.0f );
        /// <summary>
        /// By default the camera sits at the origin and looks toward (330, 0, 400).
        /// </summary>
        private Vector3	cameraLookAt     = new Vector3(330.0f,  0.0f,400.0f );
        private Matrix4x4 cameraProjectionMatrix;
        private Matrix4x4 cameraViewMatrix;

		//--------------------------------------------------------------

		public Vector3 CameraPosition
		{
			get { return cameraPosition; }
			set { cameraPosition = value; }
		}

        //--------------------------------------------------------------

        public Vector3 CameraLookAt
        {
            get { return cameraLookAt; }
            set { cameraLookAt = value; }
        }

        //--------------------------------------------------------------

        public Matrix4x4 CameraProjectionMatrix
        {
            get { return cameraProjectionMatrix; }
            set { cameraProjectionMatrix = value; }
        }

        //--------------------------------------------------------------

        public Matrix4x4 CameraViewMatrix
        {
            get { return cameraViewMatrix; }
            set { cameraViewMatrix = value; }
        }

    }
}

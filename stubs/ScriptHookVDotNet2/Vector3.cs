// Stand-in of the script host's GTA.Math.Vector3.
namespace GTA.Math {
	public struct Vector3 {
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z) {
			X = x;
			Y = y;
			Z = z;
		}

		public float DistanceTo(Vector3 position) {
			float x = X - position.X, y = Y - position.Y, z = Z - position.Z;
			return (float)System.Math.Sqrt(x * x + y * y + z * z);
		}
	}
}

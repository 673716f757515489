/*
 * Declares ImageLayoutModes, with fixed values 0 to 3, and ZoomLayoutPositions, with three
 * members.
 */
namespace FlexNA.Framework.Application {
	public enum ImageLayoutModes {
		None = 0,
		Stretch = 1,
		Zoom = 2,
		Tile = 3
	}

	public enum ZoomLayoutPositions {
		Top,
		Centered,
		Bottom
	}
}

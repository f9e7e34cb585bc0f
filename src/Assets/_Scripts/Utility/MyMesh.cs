// Meshes the effects draw: the outline of a rectangle in one of the three planes.
using UnityEngine;

public enum LineDirection { XY, XZ, YZ }

public static class MyMesh {
	public static Mesh GetRectMesh(float lineWidth, Vector2? size, Vector2? offset, Color? color, LineDirection dir) {
		Vector2 s = size ?? Vector2.one;
		Vector2 o = offset ?? Vector2.zero;
		Color c = color ?? Color.white;
		// hx and hy are half the size; the line width is measured inward from the outer edge, so
		// the frame's outer size is exactly `size`.
		float hx = s.x / 2, hy = s.y / 2, w = lineWidth;
		// outer and inner corners, counterclockwise from bottom left
		var corners = new Vector2[] {
			new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy),
			new Vector2(-hx + w, -hy + w), new Vector2(hx - w, -hy + w), new Vector2(hx - w, hy - w), new Vector2(-hx + w, hy - w),
		};
		var vertices = new Vector3[8];
		var colors = new Color[8];
		for (int i = 0; i < 8; i++) {
			Vector2 p = corners[i] + o;
			// XY keeps (x, y); XZ sends y to z; YZ sends x to y and y to z; the plane's remaining
			// axis is 0.
			vertices[i] = dir == LineDirection.XY ? new Vector3(p.x, p.y, 0) : dir == LineDirection.XZ ? new Vector3(p.x, 0, p.y) : new Vector3(0, p.x, p.y);
			colors[i] = c;
		}
		var triangles = new int[24];
		// Side i is the quad of outer corners i, j and inner corners j + 4, i + 4, split into two
		// triangles; for i = 3, j wraps to 0, so corners 3, 0, 4 and 7 close the frame.
		for (int i = 0; i < 4; i++) {
			int j = (i + 1) % 4;
			int[] quad = { i, j, j + 4, i, j + 4, i + 4 };
			quad.CopyTo(triangles, i * 6);
		}
		var mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
		return mesh;
	}
}

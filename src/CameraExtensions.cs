/*
 * Camera helpers that map between world space and a viewport point whose depth is normalised:
 * x and y as in WorldToViewportPoint, z from 0 at the near plane to 1 at the far plane. A point can
 * so be carried from one camera to the same spot and relative depth of another camera.
 */
using UnityEngine;

public static class CameraExtensions
{
	public static Vector3 WorldToNormalizedViewportPoint(this Camera camera, Vector3 worldPoint)
	{
		Vector3 viewportPoint = camera.WorldToViewportPoint(worldPoint);
		float depth = camera.farClipPlane - camera.nearClipPlane;
		return new Vector3(viewportPoint.x, viewportPoint.y, (viewportPoint.z - camera.nearClipPlane) / depth);
	}

	public static Vector3 NormalizedViewportToWorldPoint(this Camera camera, Vector3 normalizedViewportPoint)
	{
		float depth = camera.farClipPlane - camera.nearClipPlane;
		Vector3 viewportPoint = new Vector3(normalizedViewportPoint.x, normalizedViewportPoint.y,
		                                    camera.nearClipPlane + normalizedViewportPoint.z * depth);
		return camera.ViewportToWorldPoint(viewportPoint);
	}
}

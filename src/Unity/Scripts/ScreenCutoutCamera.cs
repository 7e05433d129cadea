/*
 * On Start, sets the camera's normalized viewport to cutoutSize when ScreenCutout reports the
 * matching resolution, otherwise to normalSize; x, y, z and w become the rect's x, y, width and
 * height.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ScreenCutoutCamera : MonoBehaviour
{
	private Camera _camera;

	/// <summary>
	/// The default leaves a 2% band at the bottom and at the top: the viewport starts at 0.02 and
	/// spans 0.96 of the height.
	/// </summary>
	[SerializeField] private Vector4 cutoutSize = new Vector4(0f, 0.02f, 1f, 0.96f);
	[SerializeField] private Vector4 normalSize = new Vector4(0f, 0f, 1f, 1f);

	private void InitCamera()
	{
		if (_camera == null)
		{
			_camera = GetComponent<Camera>();
		}
	}
	void Start()
	{
		RefreshViewRect();
	}

	public Vector4 GetViewrectSize()
	{
		return (ScreenCutout.IsCutoutScreen() ? cutoutSize : normalSize);
	}

	private void RefreshViewRect()
	{
		Vector4 size = GetViewrectSize();
		InitCamera();
		_camera.rect = new Rect(size.x, size.y, size.z, size.w);
	}
}

using UnityEngine;

/// <summary>
/// Keeps the scene's main camera over the board and zoomed to fit it.
/// </summary>
public class CameraController : MonoBehaviour
{
	public GameObject mainCamera;

	public void init()
	{
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
	}

	public void setPosition(Vector3 position)
	{
		mainCamera.transform.position = position;
	}

	/// <summary>
	/// The board is square and the screen portrait, so height + 1 cells must span the screen's
	/// width; the orthographic size is half the visible height.
	/// </summary>
	public void setZoomForHeight(int height)
	{
		mainCamera.GetComponent<Camera>().orthographicSize = (height + 1) * Screen.height / (2.0f * Screen.width);
	}
}

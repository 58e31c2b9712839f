using UnityEngine;

/// <summary>
/// Shows the cloud icon of one weather kind; the icons as a whole stay hidden until data arrives.
/// </summary>
public class CloudController : MonoBehaviour {

	// One icon per Weather kind, in the enum's order, all children of iconHolder.
	public GameObject[] icons;
	public GameObject iconHolder;

	public void SetCloud(Weather weather) {
		for (int i = 0; i < icons.Length; i++) {
			icons[i].SetActive(i == (int)weather);
		}
	}

	public void ActivateIcons(bool active) {
		iconHolder.SetActive(active);
	}
}

/*
 * Spawns one VIP prefab at a randomly chosen child transform when the promotion reports a VIP for
 * the selected stage, and draws an editor icon at every child.
 */
using UnityEngine;

public class VipServer : MonoBehaviour
{
	public GameObject VipPrefab;
	
	void Start ()
	{
		if(Promocje.singleton != null)
		{
			if(Promocje.singleton.isVipAvailable())
			{
				int vipStage = Promocje.singleton.getVipStage();
				
				if(GameSettings.SelectedStage == vipStage)
				{
					PlaceVip();
				}
			}
		}
	}
	
	void PlaceVip()
	{
		if(gameObject.transform.childCount == 0)
		{
			return;
		}
		// The integer Range excludes its upper bound, so every child index can be picked.
		int vipPosition = UnityEngine.Random.Range(0, gameObject.transform.childCount);
		GameObject newVip = (GameObject) Instantiate(VipPrefab, gameObject.transform.GetChild(vipPosition).position, Quaternion.identity);
	}
	
	void OnDrawGizmos()
	{
		for(int i=0; i != gameObject.transform.childCount; ++i )
		{
			Gizmos.DrawIcon(gameObject.transform.GetChild(i).position, "vip_icon.png");
		}
	}
}

using UnityEngine;

public class test_photo : MonoBehaviour {
	private ShowMapPhoto map_photo;

	void Awake(){
		map_photo=GameObject.Find("/map_my_photo").GetComponent<ShowMapPhoto>();

	}
	// Use this for initialization
	void Start () {
		map_photo.Show(PlayerManager.netInfo.loginphotoUrl);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

using UnityEngine;

// The China store's panel offering points for watching an ad.
public class ShowAdPoint : MonoBehaviour {
}

using UnityEngine;

// The Halloween level's Dracula, shown as the player picks muffins.
public class Dracula : MonoBehaviour
{
  private Animation anim;

  private void Awake ()
  {
    anim = GetComponent<Animation> ();
    GamePlayController.Instance.RegisterDracula (this);
  }

  public void ShowDracula ()
  {
    anim.Rewind ();
    anim.Play ();
  }

  public void PlayerDiedWhileAnimating ()
  {
    anim.Stop ();
  }
}

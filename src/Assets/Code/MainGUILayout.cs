/*
 * Captures the layout of a set of template GUI controls once and then destroys the template
 * parent. For each control it keeps the local position, local scale and BoxCollider center and
 * size; it also keeps the rage meter's position and scale and the top-left UI's scale. Every
 * public property runs the capture lazily if it has not happened yet, so callers reading layout
 * before this component's Awake still get captured values. InitializeGUITransforms calls
 * SetPropertyValues while tempGUIParent still exists, destroys the parent and sets initialized.
 * Awake and every getter check that flag, so through them the capture is attempted once.
 */
using UnityEngine;

public class MainGUILayout : MonoBehaviour
{
	/// <summary>
	/// The existence of this reference gates the capture: InitializeGUITransforms reads values only
	/// while it is assigned and not destroyed, then destroys it.
	/// </summary>
	public GameObject tempGUIParent;
	/// <summary>
	/// Each of these Transforms except topLeftUI and rageMeter must carry a BoxCollider.
	/// SetPropertyValues casts GetComponent&lt;Collider&gt;() to BoxCollider, so another collider
	/// type throws InvalidCastException, and a missing one yields null and then a
	/// NullReferenceException on .center.
	/// </summary>
	public Transform arrowLeft;
	public Transform arrowRight;
	/// <summary>
	/// Only the local scale of topLeftUI is kept. It is read in InitializeGUITransforms rather than
	/// SetPropertyValues, so calling SetPropertyValues on its own leaves TopLeftUILocalScale as it
	/// was.
	/// </summary>
	public Transform topLeftUI;
	public Transform attackButton;
	public Transform jumpButton;
	public Transform perkButton;
	public Transform pauseButton;
	public Transform buttonDianming;
	public Transform buttonChangeRole;
	public Transform buttonStop;
	/// <summary>
	/// The rage meter contributes only local position and scale; no collider is read from it, so it
	/// needs no BoxCollider.
	/// </summary>
	public Transform rageMeter;
	
	// properties
	public Vector3 ArrowLeftLocalPosition {
		get {
			// Every getter below repeats this lazy guard: if another component reads a value
			// before this component's Awake, initialization runs here first. After that the stored
			// value is returned, and because Vector3 is a struct the caller receives a copy that
			// cannot change this layout.
			if (!initialized) {
				InitializeGUITransforms();
			}
			return arrowLeftLocalPosition;
		}
	}
	
	public Vector3 ArrowLeftLocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return arrowLeftLocalScale;
		}
	}
	
	/// <summary>
	/// BoxCollider.center is in the arrow's own local space, not world space. For example, a center
	/// of (0.5, 0, 0) on an object scaled (2, 2, 1) sits 1 world unit to the right when nothing
	/// above it is scaled or rotated.
	/// </summary>
	public Vector3 ArrowLeftColliderCenter {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return arrowLeftColliderCenter;
		}
	}
	
	/// <summary>
	/// Size is likewise local: a size of (1, 1, 0.2) under a local scale of (3, 3, 1) covers 3 by 3
	/// world units when the parents are unscaled, so size and scale belong together.
	/// </summary>
	public Vector3 ArrowLeftColliderSize {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return arrowLeftColliderSize;
		}
	}
	
	public Vector3 ArrowRightLocalPosition {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return arrowRightLocalPosition;
		}
	}
	
	public Vector3 ArrowRightLocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return arrowRightLocalScale;
		}
	}
	
	public Vector3 ArrowRightColliderCenter {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return arrowRightColliderCenter;
		}
	}
	
	public Vector3 ArrowRightColliderSize {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return arrowRightColliderSize;
		}
	}
	
	/// <summary>
	/// Scale is the only value exposed for topLeftUI, and it stays at the default Vector3 until
	/// InitializeGUITransforms succeeds.
	/// </summary>
	public Vector3 TopLeftUILocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return topLeftUILocalScale;
		}
	}
	
	public Vector3 AttackButtonLocalPosition {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return attackButtonLocalPosition;
		}
	}
	
	public Vector3 AttackButtonLocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return attackButtonLocalScale;
		}
	}
	
	public Vector3 AttackButtonColliderCenter {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return attackButtonColliderCenter;
		}
	}
	
	public Vector3 AttackButtonColliderSize {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return attackButtonColliderSize;
		}
	}
	
	public Vector3 JumpButtonLocalPosition {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return jumpButtonLocalPosition;
		}
	}
	
	public Vector3 JumpButtonLocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return jumpButtonLocalScale;
		}
	}
	
	public Vector3 JumpButtonColliderCenter {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return jumpButtonColliderCenter;
		}
	}
	
	public Vector3 JumpButtonColliderSize {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return jumpButtonColliderSize;
		}
	}
	
	public Vector3 PerkButtonLocalPosition {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return perkButtonLocalPosition;
		}
	}
	
	public Vector3 PerkButtonLocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return perkButtonLocalScale;
		}
	}
	
	public Vector3 PerkButtonColliderCenter {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return perkButtonColliderCenter;
		}
	}
	
	public Vector3 PerkButtonColliderSize {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return perkButtonColliderSize;
		}
	}
	
	public Vector3 PauseButtonLocalPosition {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return pauseButtonLocalPosition;
		}
	}
	
	public Vector3 PauseButtonLocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return pauseButtonLocalScale;
		}
	}
	
	public Vector3 PauseButtonColliderCenter {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return pauseButtonColliderCenter;
		}
	}
	
	public Vector3 PauseButtonColliderSize {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return pauseButtonColliderSize;
		}
	}

	/// <summary>
	/// The values for this group are read from the buttonDianming field, whose word order differs
	/// from these property names.
	/// </summary>
	public Vector3 DianmingButtonLocalPosition {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return dianmingButtonLocalPosition;
		}
	}
	
	public Vector3 DianmingButtonLocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return dianmingButtonLocalScale;
		}
	}
	
	public Vector3 DianmingButtonColliderCenter {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return dianmingButtonColliderCenter;
		}
	}
	
	public Vector3 DianmingButtonColliderSize {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return dianmingButtonColliderSize;
		}
	}

	public Vector3 ChangeRoleButtonLocalPosition {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return changeRoleButtonLocalPosition;
		}
	}
	
	public Vector3 ChangeRoleButtonLocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return changeRoleButtonLocalScale;
		}
	}
	
	public Vector3 ChangeRoleButtonColliderCenter {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return changeRoleButtonColliderCenter;
		}
	}
	
	public Vector3 ChangeRoleButtonColliderSize {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return changeRoleButtonColliderSize;
		}
	}

	/// <summary>
	/// These are read from buttonStop; like the other buttons, they return default vectors if
	/// tempGUIParent was gone when initialization ran.
	/// </summary>
	public Vector3 StopButtonLocalPosition {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return stopButtonLocalPosition;
		}
	}
	
	public Vector3 StopButtonLocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return stopButtonLocalScale;
		}
	}
	
	public Vector3 StopButtonColliderCenter {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return stopButtonColliderCenter;
		}
	}
	
	public Vector3 StopButtonColliderSize {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return stopButtonColliderSize;
		}
	}
	
	public Vector3 RageMeterLocalPosition {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return rageMeterLocalPosition;
		}
	}
	
	public Vector3 RageMeterLocalScale {
		get {
			if (!initialized) {
				InitializeGUITransforms();
			}
			return rageMeterLocalScale;
		}
	}
	
	// local vars
	protected Vector3 arrowLeftLocalPosition;
	/// <summary>
	/// These are the backing copies of the captured values. They are protected so that subclasses
	/// overriding InitializeGUITransforms can fill or adjust them, and they hold default vectors
	/// until a successful capture.
	/// </summary>
	protected Vector3 arrowLeftLocalScale;
	protected Vector3 arrowLeftColliderCenter;
	protected Vector3 arrowLeftColliderSize;
	protected Vector3 arrowRightLocalPosition;
	protected Vector3 arrowRightLocalScale;
	protected Vector3 arrowRightColliderCenter;
	protected Vector3 arrowRightColliderSize;
	protected Vector3 topLeftUILocalScale;
	protected Vector3 attackButtonLocalPosition;
	protected Vector3 attackButtonLocalScale;
	protected Vector3 attackButtonColliderCenter;
	protected Vector3 attackButtonColliderSize;
	protected Vector3 jumpButtonLocalPosition;
	protected Vector3 jumpButtonLocalScale;
	protected Vector3 jumpButtonColliderCenter;
	protected Vector3 jumpButtonColliderSize;
	protected Vector3 perkButtonLocalPosition;
	protected Vector3 perkButtonLocalScale;
	protected Vector3 perkButtonColliderCenter;
	protected Vector3 perkButtonColliderSize;
	protected Vector3 pauseButtonLocalPosition;
	protected Vector3 pauseButtonLocalScale;
	protected Vector3 pauseButtonColliderCenter;
	protected Vector3 pauseButtonColliderSize;
	protected Vector3 dianmingButtonLocalPosition;
	protected Vector3 dianmingButtonLocalScale;
	protected Vector3 dianmingButtonColliderCenter;
	protected Vector3 dianmingButtonColliderSize;
	protected Vector3 changeRoleButtonLocalPosition;
	protected Vector3 changeRoleButtonLocalScale;
	protected Vector3 changeRoleButtonColliderCenter;
	protected Vector3 changeRoleButtonColliderSize;
	protected Vector3 stopButtonLocalPosition;
	protected Vector3 stopButtonLocalScale;
	protected Vector3 stopButtonColliderCenter;
	protected Vector3 stopButtonColliderSize;
	protected Vector3 rageMeterLocalPosition;
	protected Vector3 rageMeterLocalScale;
	
	/// <summary>
	/// InitializeGUITransforms sets this after its first attempt whether or not tempGUIParent
	/// existed, so a failed capture is not retried and getters keep returning defaults.
	/// SetPropertyValues neither checks nor changes it.
	/// </summary>
	protected bool initialized = false;
	
	// methods

	protected virtual void Awake()
	{
		// A getter may already have run the capture before Awake, so Awake initializes only when
		// nothing has run yet.
		if (!initialized) {
			InitializeGUITransforms();
		}
	}
	
	protected virtual void InitializeGUITransforms()
	{
		// Unity's object truth test is false both for an unassigned reference and for a destroyed
		// one, so either case skips the reads and goes to the error branch.
		if (tempGUIParent) {
			// The values are read before Destroy is requested so that they come from the live
			// template; Unity carries out the destruction at the end of the frame.
			SetPropertyValues();
			topLeftUILocalScale = topLeftUI.localScale;
			GameObject.Destroy(tempGUIParent);
		} else {
			// Initialization is still marked done below, so from then on every getter returns
			// default vectors.
			DebugMuffin.LogError("trying to set up the UI but it's been destroyed");
		}
		
		initialized = true;
	}
	
	/// <summary>
	/// This method is public and unguarded: each call re-reads the current transforms and colliders
	/// and overwrites the stored values, regardless of initialized.
	/// </summary>
	public void SetPropertyValues()
	{
		arrowLeftLocalPosition = arrowLeft.localPosition;
		arrowLeftLocalScale = arrowLeft.localScale;
		// GetComponent is called separately for center and for size, and both calls return the
		// same first Collider on the object.
		arrowLeftColliderCenter = ((BoxCollider)arrowLeft.GetComponent<Collider>()).center;
		arrowLeftColliderSize = ((BoxCollider)arrowLeft.GetComponent<Collider>()).size;
		
		arrowRightLocalPosition = arrowRight.localPosition;
		arrowRightLocalScale = arrowRight.localScale;
		arrowRightColliderCenter = ((BoxCollider)arrowRight.GetComponent<Collider>()).center;
		arrowRightColliderSize = ((BoxCollider)arrowRight.GetComponent<Collider>()).size;
		
		attackButtonLocalPosition = attackButton.localPosition;
		attackButtonLocalScale = attackButton.localScale;
		attackButtonColliderCenter = ((BoxCollider)attackButton.GetComponent<Collider>()).center;
		attackButtonColliderSize = ((BoxCollider)attackButton.GetComponent<Collider>()).size;
		
		jumpButtonLocalPosition = jumpButton.localPosition;
		jumpButtonLocalScale = jumpButton.localScale;
		jumpButtonColliderCenter = ((BoxCollider)jumpButton.GetComponent<Collider>()).center;
		jumpButtonColliderSize = ((BoxCollider)jumpButton.GetComponent<Collider>()).size;
		
		perkButtonLocalPosition = perkButton.localPosition;
		perkButtonLocalScale = perkButton.localScale;
		perkButtonColliderCenter = ((BoxCollider)perkButton.GetComponent<Collider>()).center;
		perkButtonColliderSize = ((BoxCollider)perkButton.GetComponent<Collider>()).size;
		
		pauseButtonLocalPosition = pauseButton.localPosition;
		pauseButtonLocalScale = pauseButton.localScale;
		pauseButtonColliderCenter = ((BoxCollider)pauseButton.GetComponent<Collider>()).center;
		pauseButtonColliderSize = ((BoxCollider)pauseButton.GetComponent<Collider>()).size;
		
		dianmingButtonLocalPosition = buttonDianming.localPosition;
		dianmingButtonLocalScale = buttonDianming.localScale;
		dianmingButtonColliderCenter = ((BoxCollider)buttonDianming.GetComponent<Collider>()).center;
		dianmingButtonColliderSize = ((BoxCollider)buttonDianming.GetComponent<Collider>()).size;
		
		changeRoleButtonLocalPosition = buttonChangeRole.localPosition;
		changeRoleButtonLocalScale = buttonChangeRole.localScale;
		changeRoleButtonColliderCenter = ((BoxCollider)buttonChangeRole.GetComponent<Collider>()).center;
		changeRoleButtonColliderSize = ((BoxCollider)buttonChangeRole.GetComponent<Collider>()).size;
		
		stopButtonLocalPosition = buttonStop.localPosition;
		stopButtonLocalScale = buttonStop.localScale;
		stopButtonColliderCenter = ((BoxCollider)buttonStop.GetComponent<Collider>()).center;
		stopButtonColliderSize = ((BoxCollider)buttonStop.GetComponent<Collider>()).size;

		rageMeterLocalPosition = rageMeter.localPosition;
		rageMeterLocalScale = rageMeter.localScale;
	}

}

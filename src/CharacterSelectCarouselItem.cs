/*
 * Shows one character's Spine skeleton in the carousel. The carousel calls PopulateCharacter
 * before Start runs; it loads the skeleton data and applies the color remembered for that
 * character. Start reads cellWidth and downScale from the parent CharacterSelectCarouselControl,
 * so the item must be parented to it. After that, Update shrinks and darkens the item each frame
 * according to its horizontal distance from the carousel's rest point.
 */
using Spine;
using UnityEngine;

public class CharacterSelectCarouselItem : MonoBehaviour {
	
	public SkeletonAnimation m_Skeleton;
	/// <summary>
	/// Position in the carousel list, assigned by the carousel. -1 until it is assigned.
	/// </summary>
	public int m_ItemIndex = -1;

	public Character m_Character;
	public float downScale = 0.5f;
	public tk2dSprite m_NewTag;
	
	Transform m_ThisTransform;
	Transform mParentTransform;	
	Vector3 m_CachedLocalScale;
	float cellWidth;
	public bool m_IsAnimating = false;
	CharacterSelectCarouselControl hTable;
	
	Color m_InitialColor;
	Color m_BlinkColor;
	float m_ScaleAnimationArea;
	float m_CurrentColorFactor = 1f;
	
	/// <summary>
	/// The color code in use for this item. It stays empty if PopulateCharacter returns early
	/// because the skeleton data is missing.
	/// </summary>
	public string m_SelectedColor = string.Empty;
	
	void Start()
	{
		m_ThisTransform = transform;
		m_CachedLocalScale = m_ThisTransform.localScale;
    	mParentTransform = m_ThisTransform.parent;
		hTable = mParentTransform.GetComponent<CharacterSelectCarouselControl>();
		
		cellWidth = hTable.cellWidth;
		downScale = hTable.downScale;
		// The distance beyond which scaling stops: 3.3 cells, for example 990 when cellWidth is
		// 300.
		m_ScaleAnimationArea = cellWidth * 3.3f;
		
		m_InitialColor = new Color(m_Skeleton.skeleton.r, m_Skeleton.skeleton.g, m_Skeleton.skeleton.b, m_Skeleton.skeleton.a);
		//blink color is white color transparent
		m_BlinkColor = new Color(1f, 1f, 1f, 0.2f);
	}
	void OnDestroy()
	{
	}
	
	public void PopulateCharacter(Character character)
	{
		m_Character = character;
		
		var skelObject = AssetManager.Instance.GetSkeletonDataForFrontCharacter(m_Character.CharacterAtlas);
		
		if(skelObject == null)
		{
			Util.Log("[RaceSelection] Front Skeleton data not found for " + m_Character.CharacterAtlas);
			return;
		}
		
		m_Skeleton.skeletonDataAsset = skelObject;
		m_Skeleton.Reset();
		
		//Get Character Color Value
		if(m_Character.Id == PlayerProfile.CurrentCharacter.Id)
		{
			m_SelectedColor = PlayerProfile.CurrentCharacterColor;
		}
		else if(!string.IsNullOrEmpty(m_Character.LastSelectedColorValue))
		{
			m_SelectedColor = m_Character.LastSelectedColorValue;
		}
		else
		{
			m_SelectedColor = m_Character.DefaultCharacterColorValue;
		}
		//Set Character Color
		m_Character.SetCharacterColor(m_Skeleton.skeleton, Util.GetColorByCode(m_SelectedColor));
		
		// The NEW tag shows only for new characters not yet bought, at the per-character height
		// NewTagPos.
		if(character.IsNew && !character.IsPurchased)
		{
			m_NewTag.gameObject.SetActive(true);
			var localPosition = m_NewTag.transform.localPosition;
			localPosition.y = character.NewTagPos;
			m_NewTag.transform.localPosition = localPosition;
		}
		else
		{
			m_NewTag.gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update () {
		// The item's x plus the container's x is its offset from the rest point. Scale is (A - d *
		// downScale) / A, where d is clamped to A. With A = 990 and downScale 0.5, an item 300
		// away scales to about 0.85, and one at 990 or more scales to 0.5.
		var diff = m_ThisTransform.localPosition + mParentTransform.localPosition;
		var clampedDistance = Mathf.Clamp(Mathf.Abs(diff.x), 0, m_ScaleAnimationArea);
		float scale = (m_ScaleAnimationArea - clampedDistance * downScale)/ m_ScaleAnimationArea;
		m_ThisTransform.localScale = scale * m_CachedLocalScale;
		
		SetColor(scale);
	}
	
	void OnAnimationEnd(Spine.AnimationState state, int trackIndex)
	{
		Debug.Log(trackIndex + " " + state.GetCurrent(trackIndex) + ": end");
	}
	
	void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Debug.Log(trackIndex + " " + state.GetCurrent(trackIndex) + ": complete" + " [" + loopCount + " loops]");
	}
	
	public void StartAnimation()
	{
		// The guard stops an already-looping "Front" animation from being restarted when
		// SetPosition reselects the same item.
		if (m_IsAnimating)
			return;
		
		m_IsAnimating = true;
		m_Skeleton.state.SetAnimation(0, "Front",  true);
	}
	
	public void StopAnimation()
	{
		if (!m_IsAnimating)
			return;
		
		m_IsAnimating = false;
		m_Skeleton.state.SetAnimation(0, "Front",  false);
		m_Skeleton.state.ClearTracks();
	}
	
	void SetColor (float colorFactor)
	{
		//Only set the color if there is change in the position
		if(colorFactor == m_CurrentColorFactor)
			return;
		
		m_CurrentColorFactor = colorFactor;
		
		m_Skeleton.skeleton.r = m_InitialColor.r * m_CurrentColorFactor;
		m_Skeleton.skeleton.g = m_InitialColor.g * m_CurrentColorFactor;
		m_Skeleton.skeleton.b = m_InitialColor.b * m_CurrentColorFactor;
		
		if(m_NewTag.gameObject.activeInHierarchy)
		{
			Color newTagColor = m_NewTag.color;
			newTagColor.r = m_InitialColor.r * m_CurrentColorFactor;
			newTagColor.g = m_InitialColor.g * m_CurrentColorFactor;
			newTagColor.b = m_InitialColor.b * m_CurrentColorFactor;
			
			m_NewTag.color = newTagColor;
		}
	}
	
	public void SetSkeletonColor (string color)
	{	
		// Ignores a null or empty code, which leaves the current color in place.
		if(string.IsNullOrEmpty(color))
			return;
		
		m_SelectedColor = color;
		m_Character.SetCharacterColor(m_Skeleton.skeleton, Util.GetColorByCode(color));
	}
}

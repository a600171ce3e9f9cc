using UnityEngine;

/// <summary>
/// Centers the parent scroll view on this object or on a given child.
/// This is an automated version of what CenterOnChild does, and doesn't require a collider on every single child.
/// </summary>

public class CenterOnObject : MonoBehaviour
{
    /// <summary>
    /// Must be set in the inspector or found through m_bFindDragablePanel before centering is
    /// called.
    /// </summary>
    public UIScrollView dragPanel;		// What scroll view will be dragged
    public bool m_bHandleTap;
    SpringPanel panel;
    Transform m_MyTransform;

    public bool m_bFindDragablePanel;

    void Start()
    {
        m_MyTransform = transform;
        if (m_bFindDragablePanel)
            GetDragablePanel();
    }

    public void CenterOnThis()
    {
        // Negated local position: moving the panel by -pos brings this object to the panel origin;
        // 8 is the spring strength.
        Vector3 pos = dragPanel.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);
        panel = SpringPanel.Begin(dragPanel.gameObject, -pos, 8f);
    }
    public void CenterOnGivenObject(Transform child)
    {
        Vector3 pos = dragPanel.transform.worldToLocalMatrix.MultiplyPoint3x4(child.position);
        SpringPanel.Begin(dragPanel.gameObject, -pos, 8f);
    }
    public void GetDragablePanel()
    {
        //find the dragable panel
        Transform FindTransform = m_MyTransform.parent;
        // Stops at the root without checking it, and throws if this object has no parent.
        while (dragPanel == null && FindTransform.parent != null)
        {
            if (FindTransform.GetComponent<UIScrollView>() != null)
            {
                dragPanel = FindTransform.GetComponent<UIScrollView>();
            }
            else
                FindTransform = FindTransform.parent;
        }
    }
}

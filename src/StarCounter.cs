using UnityEngine;

/// <summary>
/// The podium's star counter: its children are the star slots, filled in order as stars land.
/// </summary>
public class StarCounter : MonoBehaviour
{
    private int _count;

    public int GetCount()
    {
        return _count;
    }

    // the slot the next star flies to; the last one once every slot is filled
    public GameObject GetFirstEmptyStar()
    {
        return transform.GetChild(Mathf.Min(_count, transform.childCount - 1)).gameObject;
    }

    public void Add(int aStars)
    {
        _count += aStars;
        Sprite lStarOn = Resources.Load<Sprite>("podiumstar_on");
        for (int i = 0; i < transform.childCount && i < _count; i++)
        {
            transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = lStarOn;
        }
    }
}

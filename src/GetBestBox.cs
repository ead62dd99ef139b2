/*
 * Shows a best box type as an image. The value is kept in PlayerPrefs under the tag chosen in the
 * inspector and can only rise, and each rise swaps the sprite and plays a punch-scale animation.
 */
using static Assets.BoxHelper;
using Assets.RenlaroStudios.Scripts.Helpers;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GetBestBox : MonoBehaviour
{
  public GameHelper.PlayerPrefTags PlayerPrefTags;

  public BoxType CurrentBoxType
  {
    get
    {
      return (BoxType)GameHelper.GetInt(PlayerPrefTags, (int)BoxType.SlashWhiteSpace);
    }
    set
    {
      // Lower or equal values are ignored. After saving, the setter reads the stored value back to
      // choose the sprite.
      if (CurrentBoxType < value)
      {
        GameHelper.Set(PlayerPrefTags, (int)value);
        SetImage(CurrentBoxType);
      }
    }
  }

  public void UpdateBoxes()
  {
    SetImage(CurrentBoxType);
  }

  private void SetImage(BoxType aBoxType)
  {
    this.GetComponent<Image>().sprite = (Sprite)Resources.Load(aBoxType.ToDescription(), typeof(Sprite));
    this.transform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), 0.2f, 2, 0.5f);

    this.transform.SetAsLastSibling();
  }
}

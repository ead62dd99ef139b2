/*
 * Drives one tile after it lands on the board. Run starts a coroutine that waits for any running
 * punch tween and collects the matching neighbours. It hands each neighbour to a move effect and
 * destroys it, then upgrades this tile, adds score and checks again after a short delay, so merges
 * can chain. A bomb tile counts all four directions and destroys itself afterwards. ImproveCount
 * counts consecutive passes that merged and picks the merge sound. A pass with no match resets it
 * and marks the tile Ready; unless that pass ends a chain, it also counts as a no-match move on
 * the game manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets;
using Assets.RenlaroStudios.Scripts.Helpers;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static Assets.BoxHelper;

public class Box : MonoBehaviour {
    BoxType _currentBoxType;
    BoxState _currentBoxState;
    /// <summary>
    /// Number of consecutive CheckAround passes that merged something; set back to 0 by a pass that
    /// merged nothing.
    /// </summary>
    private int ImproveCount = 0;
    private static Board Board => GameManager.Instance.Board;
    public BoxType CurrentBoxType {
        get => _currentBoxType;
        // Assigning a type also reloads the sprite, so an upgrade shows immediately.
        set {
            _currentBoxType = value;
            SetImage();
        }
    }

    public BoxState CurrentBoxState { get; set; }

    /// <summary>
    /// Up and down shift the row by one and left and right shift the column; each returns null at
    /// the board edge or over an empty slot.
    /// </summary>
    public Box UpBox => Board.GetBox(this, -1);

    public Box DownBox => Board.GetBox(this, 1);

    public Box LeftBox => Board.GetBox(this, 0, -1);

    public Box RightBox => Board.GetBox(this, 0, 1);

    public void Create(BoxType currentBoxType, BoxState currentBoxState) {
        CurrentBoxType = currentBoxType;
        CurrentBoxState = currentBoxState;
    }

    public void Run() {
        StartCoroutine(CheckAround());
    }

    private Tween myTween;
    /// <summary>
    /// Waiting on myTween lets the previous upgrade's punch animation finish before neighbours are
    /// read. Without a tween, the given delay is waited instead: 0 on the first pass and 0.18 s on
    /// chained passes.
    /// </summary>
    IEnumerator CheckAround(float delay =0) {

        CurrentBoxState = BoxState.Busy;

        if (myTween != null)
            yield return myTween.WaitForCompletion();
        else
            yield return new WaitForSeconds(delay);

        // Captured before merging because Improve replaces CurrentBoxType, and the bomb checks
        // further down must see the type from before the upgrade.
        var tempCurrentBoxType = CurrentBoxType;
        var mergedBoxes = new List<Box>();

        if (CompareBox(LeftBox, tempCurrentBoxType))
            mergedBoxes.Add(LeftBox);

        if (CompareBox(UpBox, tempCurrentBoxType))
            mergedBoxes.Add(UpBox);

        if (CompareBox(RightBox, tempCurrentBoxType))
            mergedBoxes.Add(RightBox);

        if (CompareBox(DownBox, tempCurrentBoxType))
            mergedBoxes.Add(DownBox);

        // combo count
        var mergeCount = mergedBoxes.Count;
        // A pass after an earlier merge ends a chain; it is not a move without a match.
        var chained = ImproveCount > 0;
        // Passes that merge 2, then 1, then 0 boxes give ImproveCount 1, 2, then 0; the third pass
        // has chained true, so the no-match counter is not raised.
        ImproveCount = mergeCount == 0 ? 0 : ImproveCount + 1;

        foreach (var box in mergedBoxes.Where(t => t != null))
        {
            // Null entries can only come from a bomb, whose comparison accepts empty directions.
            Merge(box, tempCurrentBoxType);
        }

        // Scoring, upgrading and the follow-up pass happen only for non-bomb merges; the follow-up
        // pass tests the upgraded type against the new neighbours.
        if (mergeCount > 0 && tempCurrentBoxType != BoxType.Bomb)
        {
            AddScore(mergedBoxes.Count);
            Improve(tempCurrentBoxType);
            StartCoroutine(CheckAround(0.18f));
        }

        if (tempCurrentBoxType == BoxType.Bomb)
            Destroy();

        // CheckGameEnd is only consulted when nothing merged; when it returns true, the state and
        // the counter are left as they are.
        if (mergeCount == 0 && !GameManager.Instance.CheckGameEnd())
        {
            if (!chained) GameManager.Instance.NoMatchActionCounter++;
            CurrentBoxState = BoxState.Ready;
        }
    }

    /// <summary>
    /// A bomb matches every direction, even an empty one, so null entries can reach the merge list.
    /// </summary>
    private bool CompareBox(Box otherBox, BoxType tempCurrentBoxType) {
        if (tempCurrentBoxType == BoxType.Bomb)
            return true;
        return IsSameBox(otherBox, tempCurrentBoxType);
    }

    private bool IsSameBox(Box otherBox, BoxType tempCurrentBoxType) {
        return otherBox != null && tempCurrentBoxType == otherBox.CurrentBoxType;
    }

    /// <summary>
    /// Hands both objects to a MoveToTarget component on the neighbour, then clears the neighbour's
    /// board slot and destroys it.
    /// </summary>
    private void Merge(Box otherBox, BoxType tempCurrentBoxType)
    {
        MergeEffect(gameObject, otherBox.gameObject);
        otherBox.Destroy();
    }

    /// <summary>
    /// Box Merge Effect 
    /// </summary>
    private void MergeEffect(GameObject thisObject, GameObject otherBox)
    {  
        // Both tiles are first snapped to the positions of their own drop zones, so the move
        // starts from cell positions.
        var otherDropZone = otherBox.transform.parent.gameObject;
        otherBox.transform.position = otherDropZone.transform.position;
        var thisDropZone = transform.parent.gameObject;
        thisObject.transform.position = thisDropZone.transform.position;
        otherBox.AddComponent<MoveToTarget>();
        otherBox.GetComponent<MoveToTarget>().InitMoveTo(thisObject, otherBox,
            thisDropZone, otherDropZone);
    }

    /// <summary>
    /// Improve (Upgrade) Box
    /// </summary>
    private void Improve(BoxType tempCurrentBoxType) {
        // The next type is derived from the captured type, not from the live property.
        CurrentBoxType = GetNextBoxType(tempCurrentBoxType);
        GameManager.Instance.CheckBestBoxes();
        ImproveEffect();
    }

    private void ImproveEffect() {
        StartCoroutine(CloneAndPunchEffect(gameObject));
    }

    /// <summary>
    /// The real tile's image is hidden while a stripped copy on the temp board plays a punch-scale.
    /// It is shown again when that tween completes. Storing the tween in myTween makes the next
    /// CheckAround pass wait for it.
    /// </summary>
    IEnumerator CloneAndPunchEffect(GameObject originalGameObject, float tempWait = 0.15f) {
        var tempBox = GetEmptyCloneBox(originalGameObject);

        originalGameObject.GetComponent<Image>().enabled = false;

        myTween = tempBox.transform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), tempWait, 1, 0.2f)
            .OnComplete(() =>
            {
                Destroy(tempBox);
            });

        // Sounds exist only for chain steps 1 to 4; a fifth or later merging pass plays none.
        switch (ImproveCount)
        {
            case 1:
                AudioHelper.PlayUISound(AudioHelper.SoundEffects.MergeOneSoundEffect);
                break;
            case 2:
                AudioHelper.PlayUISound(AudioHelper.SoundEffects.MergeTwoSoundEffect);
                break;
            case 3:
                AudioHelper.PlayUISound(AudioHelper.SoundEffects.MergeThreeSoundEffect);
                break;
            case 4:
                AudioHelper.PlayUISound(AudioHelper.SoundEffects.MergeFourSoundEffect);
                break;
        }

        yield return myTween.WaitForCompletion();
        // Clearing the tween makes later passes fall back to the plain delay.
        myTween = null;
        originalGameObject.GetComponent<Image>().enabled = true;
    }

    /// <summary>
    /// The copy keeps only visuals: button, canvas group, layout, Box and Draggable components are
    /// removed. It takes the original's size and is placed at the cell's position.
    /// </summary>
    private GameObject GetEmptyCloneBox(GameObject fullBox) {
        var clonedBox = Instantiate(fullBox, GameManager.Instance.TempBoard.transform);
        clonedBox.transform.localScale = new Vector3(1f, 1f, 1f);
        clonedBox.GetComponent<RectTransform>().sizeDelta = fullBox.transform.GetComponent<RectTransform>().sizeDelta;
        clonedBox.transform.position = fullBox.transform.parent.position;
        Destroy(clonedBox.GetComponent<Button>());
        Destroy(clonedBox.GetComponent<CanvasGroup>());
        Destroy(clonedBox.GetComponent<LayoutElement>());
        Destroy(clonedBox.GetComponent<Box>());
        Destroy(clonedBox.GetComponent<Draggable>());
        return clonedBox;
    }

    public void SetImage() {
        // The sprite path is whatever the type's description returns.
        GetComponent<Image>().sprite = Resources.Load<Sprite>(CurrentBoxType.ToDescription());
    }

    /// <summary>
    /// Points per merge size come from stored settings and default to 0; any other count adds
    /// nothing.
    /// </summary>
    private void AddScore(int mergeCount) {
        switch (mergeCount) {
            case 4:
                GameManager.Instance.AddPoints(GameHelper.GetInt(GameHelper.PlayerPrefTags.BoxMerge4, 0));
                return;
            case 3:
                GameManager.Instance.AddPoints(GameHelper.GetInt(GameHelper.PlayerPrefTags.BoxMerge3, 0));
                break;
            case 2:
                GameManager.Instance.AddPoints(GameHelper.GetInt(GameHelper.PlayerPrefTags.BoxMerge2, 0));
                break;
            case 1:
                GameManager.Instance.AddPoints(GameHelper.GetInt(GameHelper.PlayerPrefTags.BoxMerge1, 0));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Uses the parent drop zone's row and column to clear the board slot before destroying the
    /// object.
    /// </summary>
    public void Destroy() {
        DestroyEffect();
        GameManager.Instance.Board.SetBox(null, GetComponentInParent<DropZone>().Row,
            GetComponentInParent<DropZone>().Column);
        Destroy(gameObject);
    }

    private void DestroyEffect() {
    }
}

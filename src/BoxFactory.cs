/*
 * Spawns the next tile into this object, replacing the one waiting there, and makes it the game
 * manager's current tile. Automatic types come first from a fixed opening sequence, then from a
 * random pick over a pool built by GetSpawnWeight. That method weighs each type against the stored
 * best tile, free board cells, recent no-match moves, and which types sit next to empty cells.
 * BoxHistory records spawned types so the last one can be kept out of the pool. The bomb and
 * extra-tile methods ask the ad manager for a rewarded video; the After methods spawn the tile and
 * update the button's counter.
 */
using System;
using Assets;
using System.Collections.Generic;
using System.Linq;
using Assets.RenlaroStudios.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;
using static Assets.BoxHelper;


public class BoxFactory : MonoBehaviour {

    public Box CloneBox;
    [HideInInspector]
    public int BoxCount = 1;
    public GameObject BtnBombBox;
    public GameObject BtnNewBox;

    #region Properties
    /// <summary>
    /// Counts every Box component under the board object, which is where placed tiles sit.
    /// </summary>
    private int FilledBoxHolderCount => BoxesOnBoard.Length;

    /// <summary>
    /// Cells minus placed tiles; for example, a 5×5 board holding 20 tiles gives 5. Without a game
    /// manager the value is 0.
    /// </summary>
    private int EmptyBoxHolderCount {
        get {
            if (!GameManager.Instance) return 0;
            return GameManager.Instance.Board.RowCount * GameManager.Instance.Board.ColumnCount - FilledBoxHolderCount;
        }
    }

    private int NoMatchActionCount {
        get {
            if (!GameManager.Instance) return 0;
            return GameManager.Instance.NoMatchActionCounter;
        }
    }

    private Box[] BoxesOnBoard {
        get {
            // Without a game manager there are no boxes, so counts that use this become 0.
            if (!GameManager.Instance) return new Box[0];
            return GameManager.Instance.Board.GetComponentsInChildren<Box>();
        }
    }
    
    #endregion

    public void Create() {
        Debug.Log("BoxFactory is created!");
    }

    /// <summary>
    /// Empty means choose automatically. While the history holds 0 to 2 entries the type is Box2,
    /// and with 3 or 4 entries it is Box4. After that SelectFirstBox returns null, and
    /// SelectionBox's random pick decides.
    /// </summary>
    public void CreateBox(BoxType boxType = BoxType.Empty) {
        if (boxType == BoxType.Empty) {
            var firstBoxType = SelectFirstBox();
            if (firstBoxType != null) boxType = firstBoxType.Value;
        }

        // Removes the tile that was waiting so only the new one stays. Unity's Destroy is deferred
        // to the end of the frame, so the old child still exists during this call.
        foreach (Transform child in transform) {
            if (child.gameObject != null)
                Destroy(child.gameObject);
        }

        var tempBox = Instantiate(CloneBox);

        if (tempBox != null) {
            tempBox.transform.SetParent(transform, false);
            tempBox.name = $"Box_{BoxCount++}";
            var currentBoxType = SelectionBox(boxType);

            if (BoxHistory == null)
                BoxHistory = new List<BoxType>() { currentBoxType } ;
            
            BoxHistory?.Add(currentBoxType);

            tempBox.Create(currentBoxType, BoxState.Busy);

            if (GameManager.Instance != null) {
                GameManager.Instance.CurrentBox = tempBox;
                GameManager.Instance.LastBox = tempBox;
                GameManager.Instance.CheckBestBoxes();
            }
        }
    }

    public List<BoxType> BoxHistory;

    /// <summary>
    /// Keyed on how many types the history already holds, not on the score or board state.
    /// </summary>
    private BoxType? SelectFirstBox(bool isOpen = true) {
        if (!isOpen) return null;

        switch (BoxHistory.Count) {
            case 0:
            case 1:
            case 2:
                return BoxType.Box2;
            case 3:
                return BoxType.Box4;
            case 4:
                return BoxType.Box4;
            default:
                return null;
        }
    }

    /// <summary>
    /// A non-Empty request, such as Bomb, is returned unchanged and never touches the pool.
    /// </summary>
    private BoxType SelectionBox(BoxType boxType) {
        if (boxType == BoxType.Empty) {
            var newBoxType = BoxType.Empty;

            possibleTypes = new List<int>();

            // Each type except Empty and the last spawned one goes into the pool as many times as
            // GetSpawnWeight returns (0 or 1).
            if (BoxHistory.Count > 0) {
                foreach (var item in Enum.GetValues(typeof(BoxType))) {

                    var currentType = (BoxType)item;

                    if(currentType == BoxType.Empty)
                        continue;

                    if (BoxHistory.Count > 0 && BoxHistory[BoxHistory.Count-1] != currentType) {
                        var counter = GetSpawnWeight(currentType);
                        for (int i = 0; i < counter; i++) {
                            possibleTypes.Add((int) item);
                        }
                    }
                }
            }
            else {
                // With an empty history or an empty pool, the choice is between Box2 and Box4.
                possibleTypes.Add((int) BoxType.Box2);
                possibleTypes.Add((int) BoxType.Box4);
            }

            if (possibleTypes.Count > 0) {
                // Each draw replaces the previous one, so the result is the last of ten uniform
                // picks over the pool's entries.
                for (int i = 0; i < 10; i++) {
                    newBoxType = (BoxType) possibleTypes[UnityEngine.Random.Range(0, possibleTypes.Count)];
                }
            }
            else {
                possibleTypes.Add((int) BoxType.Box2);
                possibleTypes.Add((int) BoxType.Box4);
                newBoxType = (BoxType) possibleTypes[UnityEngine.Random.Range(0, possibleTypes.Count)];
            }
            return newBoxType;
        }

        return boxType;
    }

    /// <summary>
    /// Rebuilt on every automatic SelectionBox call; holds the BoxType values as ints.
    /// </summary>
    public List<int> possibleTypes; //For BoxType;

    /// <summary>
    /// How many times aBoxType goes into the spawn pool, 0 or 1.
    /// </summary>
    /// <param name="aBoxType">a box type with its value n standing for the tile 2^n</param>
    public int GetSpawnWeight(BoxType aBoxType) {
        var typeValue = (int) aBoxType;
        var emptyBoxHolderCount = EmptyBoxHolderCount;
        var boxesCountInBoxHolder = GetBoxesCountInBoard(aBoxType); //boarda sende 512,512 var ise 2 değerini alır.
        var gameBestBox =
            GameHelper.GetInt(GameHelper.PlayerPrefTags.GameBestBox, 0);
        int boxDifference = 6; //size göre box gelme değeri spawnbox, ne kadar düşük olursa aynı box s sayısını alırsak içebiliriz
        // With a stored best of 10 the window starts at 4. With a best of 6 it starts at 0, and
        // below 6 it starts at 1.
        int theLowestBox = (gameBestBox - boxDifference) < 0 ? 1 : (gameBestBox - boxDifference);
        var theHighestBox = gameBestBox;
        int boxDifferenceVariable = 0;

        //game best box değeri toplamda 7den büyük ise girecek
        if (gameBestBox > 7) {
            if (emptyBoxHolderCount < 2) {
                boxDifferenceVariable = 1;
            }
            else if (emptyBoxHolderCount < 4) {
                boxDifferenceVariable = 2;
            }
            else {
                boxDifferenceVariable = 3;// board wide
            }
        }

        //matche 3 defa olmayınca, (yani 3-4 kere hareket edilmiş). boxda boxholderlar(boş yerler 4'e kadar). UnityEngine.Random.Range(0,10) 5 den büyük yani %40 şans. box only bardada varsa 
        if (NoMatchActionCount >= 3 && emptyBoxHolderCount <= 4 && UnityEngine.Random.Range(0, 10) > 5 && GetLuckyBox(aBoxType)) {
            return 1;
        }

        //burda bize şunu sallıyor bulduğumuz box daha büyük olamıyor
        if (theLowestBox <= typeValue && typeValue < theHighestBox - boxDifferenceVariable) {
            return 1;
        }
        
        //eğer boxda box holderlardan varsa, typeValue a kadar geçmiş ise
        if (boxesCountInBoxHolder > 0 && typeValue < theLowestBox) {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Is there any visible box in the view
    /// </summary>
    private int GetBoxesCountInBoard(BoxType aBoxType) {
        // Null entries are skipped; the result is how many placed tiles have exactly this type.
        return BoxesOnBoard.Count(t => t != null && t.CurrentBoxType == aBoxType);
    }

    /// <summary>
    /// True when a tile of this type sits directly beside an empty slot and is not the highest type
    /// on the board. Types are compared by their names as strings. A tile beside two empty slots is
    /// listed twice, which does not change the result.
    /// </summary>
    private bool GetLuckyBox(BoxType aBoxType) {
        var boxes = GameManager.Instance.Board.Boxes;
        var boxTypes = new List<string>();

        for (int i = 0; i < boxes.GetLength(0); i++) {
            for (int j = 0; j < boxes.GetLength(1); j++) {
                if (boxes[i, j] == null) {
                    var tempLeft = j - 1;
                    var tempRight = j + 1;
                    var tempUp = i - 1;
                    var tempDown = i + 1;

                    if (tempLeft >= 0 && boxes[i, tempLeft] != null && boxes[i, tempLeft].CurrentBoxType != GetHighestBoxType()) {
                        boxTypes.Add(boxes[i, tempLeft].CurrentBoxType.ToString());
                    }

                    if (tempRight < boxes.GetLength(1) && boxes[i, tempRight] != null && boxes[i, tempRight].CurrentBoxType != GetHighestBoxType()) {
                        boxTypes.Add(boxes[i, tempRight].CurrentBoxType.ToString());
                    }

                    if (tempUp >= 0 && boxes[tempUp, j] != null && boxes[tempUp, j].CurrentBoxType != GetHighestBoxType()) {
                        boxTypes.Add(boxes[tempUp, j].CurrentBoxType.ToString());
                    }

                    if (tempDown < boxes.GetLength(0) && boxes[tempDown, j] != null && boxes[tempDown, j].CurrentBoxType != GetHighestBoxType()) {
                        boxTypes.Add(boxes[tempDown, j].CurrentBoxType.ToString());
                    }
                }
            }
        }

        return boxTypes.Contains(aBoxType.ToString());
    }

    /// <summary>
    /// Compares types by their numeric enum values. Ties keep the first tile found scanning row by
    /// row, and Empty is returned when no tile's value exceeds 0.
    /// </summary>
    private BoxType GetHighestBoxType() {
        var boxes = GameManager.Instance.Board.Boxes;
        float maxx = 0f;
        BoxType maxxBoxType = BoxType.Empty;

        for (int i = 0; i < boxes.GetLength(0); i++) {
            for (int j = 0; j < boxes.GetLength(1); j++) {
                if (boxes[i, j] != null && maxx < (float) boxes[i, j].CurrentBoxType) {
                    maxx = (float) boxes[i, j].CurrentBoxType;
                    maxxBoxType = boxes[i, j].CurrentBoxType;
                }
            }
        }

        return maxxBoxType;
    }

    public void WantToBombBox()
    {
        // Only requests the video; no tile is created here.
        GameManager.Instance.InstanceAdManager.ShowRewardedVideoAdForBombBox();
    }

    public void AfterWantToBombBox()
    {
        // Exceptions are logged rather than thrown. If CreateBox fails, the button's counter is
        // left unchanged.
        try
        {
            Debug.Log("AAA");
            Debug.Log("bbb");
            CreateBox(BoxType.Bomb);
            Debug.Log("ccc");
            if (BtnBombBox != null && BtnBombBox.GetComponent<StatusCounter>() != null)
                BtnBombBox.GetComponent<StatusCounter>().ChangeStatus();
            Debug.Log("ddd");
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    public void WantToAnotherBox()
    {
        GameManager.Instance.InstanceAdManager.ShowRewardedVideoAdForNewBox();
    }

    public void AfterWantToAnotherBox()
    {
        // Unlike the bomb path, this one does not null-check the button, so a missing button or
        // counter is caught and logged here.
        try
        {
            AudioHelper.PlayUISound(AudioHelper.SoundEffects.NewBox);
            CreateBox();
            BtnNewBox.GetComponent<StatusCounter>().ChangeStatus();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
}

/*
 * Runs a word puzzle. For each entry in words, a few letters become draggable patches. The patches
 * are shuffled, and the player slides them sideways until their left-to-right order spells those
 * letters again. Init parks the word container offscreen to the left. StartGame calls
 * PrepareRound, which builds the letters, mixes the patches and slides the word in; iTween then
 * calls StartRound to attach ObjectDrag to each patch. While a patch is held, Update_This swaps it
 * with any patch whose slot it crosses. When the held patch returns, checkFinish either slides the
 * word out and prepares the next one or ends the game.
 */
using UnityEngine;
using System;

public class GameWordAssemble : Game
{
    /// <summary>
    /// Played in order, one per round, indexed by countRound; each word must be longer than twice
    /// mixCount or getIndexes refuses it.
    /// </summary>
    public string[] words;
    public GameObject patchProto;

    public Material fontMaterial;

    /// <summary>
    /// Number of letters per word turned into draggable patches; it also sizes items.
    /// </summary>
    public int mixCount = 3;
    public string wordsContainer = "WORD";
    public int fontSize = 60;
    /// <summary>
    /// Horizontal spacing between letter centres in local units; two thirds of it is also the
    /// distance at which a held patch swaps slots.
    /// </summary>
    public int fontDist = 50;

    public AudioClip onTouchItemAudio;
    public AudioClip onPlaceItemAudio;
    public AudioClip onSuccessAudio;
    /// <summary>
    /// Method name broadcast through SendMessage each time a word is solved.
    /// </summary>
    public string onSuccessMessage;

    private GameObject objectWord;
    private Vector3 wordBasePos;
    private ObjectDrag[] items;
    /// <summary>
    /// Index into items of the patch being held, or -1 when none; touch handling and Update_This
    /// only act on it when it is set.
    /// </summary>
    private int currItemIndex = -1;

    /// <summary>
    /// Index of the current word, which also equals the number of words already solved.
    /// </summary>
    private int countRound;
    /// <summary>
    /// Patch letters joined in word order, rebuilt from null each round; checkFinish compares the
    /// slot order against it.
    /// </summary>
    private string requiredText;

    private ProgressBar progressBar;

    protected override void Init ()
    {
        objectWord = findWithNameDeep(wordsContainer);
        wordBasePos = objectWord.transform.localPosition;
        // Starting 1400 units to the left lets the first round slide the word in to its base
        // position.
        objectWord.transform.localPosition = wordBasePos + Vector3.left * 1400.0f;
        progressBar = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
        progressBar.Init(words.Length, 0);

        // Allocated once with mixCount slots and refilled by StartRound every round.
        items = new ObjectDrag[mixCount];
    }

    protected override void StartGame()
    {
        base.StartGame();
        PrepareRound();
    }

    /// <summary>
    /// Width of the patch prototype, taken from its SpriteTextureMap2D, else its Sprite2D, else 0.
    /// </summary>
    private float getFontDist()
    {
        var spriteMap = patchProto.GetComponent<SpriteTextureMap2D>();
        if (spriteMap != null) return spriteMap.getSize().x;
        var sprite = patchProto.GetComponent<Sprite2D>();
        if (sprite != null) return sprite.getSize().x;
        return 0;
    }

    /// <summary>
    /// Draws random positions recursively until one is accepted, and attempts counts every draw,
    /// rejected spaces included. Slots still at -1 in chosenIndexes are ignored. While attempts
    /// stays below 50 times the word length, a draw is rejected if it is next to or equal to a
    /// chosen index, or if it holds the same letter as one. After that budget, only an exact repeat
    /// is rejected. For a 7-letter word the budget is 350 draws.
    /// </summary>
    private int getRandomIndex(string word, int[] chosenIndexes, int attempts)
    {
        attempts++;
        var rnd = UnityEngine.Random.Range(0, word.Length);
        // PrepareRound builds no letter for a space, so a patch index on a space would never be
        // matched.
        if (word[rnd] == ' ')
        {
            return getRandomIndex(word, chosenIndexes, attempts);
        }
        var clashes = false;

        for (int i = 0; i < chosenIndexes.Length; ++i)
        {
            if (chosenIndexes[i] >= 0)
            {
                if (attempts < word.Length * 50)
                {
                    // check neighbours
                    if (Mathf.Abs(rnd - chosenIndexes[i]) <= 1 || word[chosenIndexes[i]] == word[rnd])
                    {
                        clashes = true;
                    }
                }
                else
                {
                    // only strong check
                    if (rnd == chosenIndexes[i]) clashes = true;
                }
            }
        }

        if (clashes)
        {
            return getRandomIndex(word, chosenIndexes, attempts);
        }
        else
        {
            return rnd;
        }
    }

    /// <summary>
    /// Returns mixCount distinct letter positions. A word shorter than 2 * mixCount + 1 characters
    /// is refused: with mixCount 3, a 6-letter word logs an error and gets null.
    /// </summary>
    private int[] getIndexes(string word)
    {
        if (mixCount * 2 >= word.Length)
        {
            Debug.LogError("WORD TOO SHORT!");
            return null;
        }

        int[] indexes = new int[items.Length];

        // Starting every slot at -1 marks it as unfilled, so getRandomIndex only checks against
        // picks already made.
        for (int i = 0; i < indexes.Length; ++i)
        {
            indexes[i] = -1;
        }

        for (int i = 0; i < indexes.Length; ++i)
        {
            var rnd = getRandomIndex(word, indexes, 0);
            indexes[i] = rnd;
            Debug.Log(rnd);
        }
        // A single pass of neighbour swaps; PrepareRound matches patches by scanning the word left
        // to right, so objItems comes out in word order regardless of this array's order.
        for (int i = 1; i < indexes.Length; ++i)
        {
            if (indexes[i] < indexes[i - 1])
            {
                var tmp = indexes[i]; indexes[i] = indexes[i - 1]; indexes[i - 1] = tmp;
            }
        }

        return indexes;
    }

    /// <summary>
    /// Children are gathered into an array first, so deleting them does not depend on childCount or
    /// child order as the deletions happen.
    /// </summary>
    private void clearObjectWord()
    {
        if (objectWord.transform.childCount > 0)
        {
            GameObject[] children = new GameObject[objectWord.transform.childCount];
            for (int i = 0; i < objectWord.transform.childCount; ++i)
            {
                children[i] = objectWord.transform.GetChild(i).gameObject;
            }
            for (int i = 0; i < children.Length; ++i)
            {
                ObjBase.Delete(children[i]);
            }
        }
    }

    private void NextRound()
    {
        // Slides the solved word 1400 units to the right over half a second; iTween then calls
        // PrepareRound on this object.
        var pos = wordBasePos + Vector3.right * 1400;
        iTween.MoveTo(objectWord, iTween.Hash("position", pos, "time", 0.5f, "oncompletetarget", gameObject, "islocal", true, "easetype", "linear", "oncomplete", "PrepareRound"));
    }

    private void PrepareRound()
    {
        // The bar shows the round being started, counted from 1.
        progressBar.SetCount(countRound + 1);
        clearObjectWord();
        objectWord.transform.localPosition = wordBasePos + Vector3.left * 1400;

        // Null rather than empty, so += builds the text from the first letter on.
        requiredText = null;

        string word = words[countRound];
        int[] patchIndexes = getIndexes(word);

        GameObject[] objItems = new GameObject[items.Length];

        // i walks every character and j counts the patches made. Letters are centred on the
        // container: for a 7-letter word with fontDist 50, i = 0 sits at x = (0 − 3) * 50 = −150
        // and i = 6 at +150.
        for (int i = 0, j = 0; i < word.Length; ++i)
        {
            if (word[i] != ' ')
            {
                var fChar = getFontChar(word[i]);
                fChar.transform.parent = objectWord.transform;
                fChar.transform.localPosition = Vector3.right * ((i - (word.Length - 1) / 2f) * fontDist) + Vector3.back;
                for (int k = 0; k < patchIndexes.Length; ++k)
                {
                    if (patchIndexes[k] == i)
                    {
                        // The letter is moved inside a new patch instance, and ObjectInfo.txt_rus
                        // records its character for mixing and checking.
                        var holder = Instantiate(patchProto);
                        holder.transform.parent = objectWord.transform;
                        holder.transform.localPosition = fChar.transform.localPosition;

                        fChar.transform.parent = holder.transform;
                        fChar.transform.localPosition = Vector3.back * 0.5f;

                        holder.AddComponent<ObjectInfo>().txt_rus = word[i].ToString();

                        // Because i increases, the target follows word order: patches at 1, 3 and
                        // 5 of "ELEPHANT" give "LPA".
                        requiredText += word[i].ToString();
                        objItems[j] = holder;
                        j++;
                    }
                }
            }
        }

        Debug.Log("before mix -> " + getCurrText(objItems) + " vs " + requiredText);

        // mix
        objItems = mixItems(objItems);

        Debug.Log("after mix -> " + getCurrText(objItems) + " vs " + requiredText);

        // Slides the word back to its base; on arrival iTween passes the mixed objItems to
        // StartRound.
        iTween.MoveTo(objectWord, iTween.Hash("position", wordBasePos, "time", 0.5f, "oncompletetarget", gameObject, "islocal", true, "easetype", "linear", "oncompleteparams", objItems, "oncomplete", "StartRound"));
    }

    /// <summary>
    /// Drag components are only added here, once the slide has ended. Each one returns toward its
    /// base (backForceOn) and reports touch, release and return. items takes the mixed order, which
    /// is the left-to-right slot order.
    /// </summary>
    private void StartRound(GameObject[] objItems)
    {
        for (int i = 0; i < items.Length; ++i)
        {
            var od = objItems[i].AddComponent<ObjectDrag>();
            od.backForceOn = true;
            od.onTouchActionExternId = onItemTouch;
            od.onReleaseAction = onItemRelease;
            od.onBackAction = onItemBack;
            items[i] = od;
        }
        Debug.Log("items mix -> " + getCurrText() + " vs " + requiredText); 
    }

    /// <summary>
    /// Asks WordMixer.Mix for a reordering of the patch letters. For each of its characters, it
    /// takes the first unused patch with that letter and moves it to slot i's original position.
    /// With "ELEPHANT" the slots sit at x −125, −25 and 75; if Mix returns "ALP", A moves to −125,
    /// L to −25 and P to 75. Equal letters are interchangeable because the first unused match wins.
    /// </summary>
    private GameObject[] mixItems(GameObject[] objItems)
    {
        var currText = getCurrText(objItems);
        var mixedStr = WordMixer.Mix(currText);

        Debug.Log("mixedStr = " + mixedStr);
        var mixed = new GameObject[objItems.Length];
        var basePositions = new Vector3[objItems.Length];

        // Slot positions are captured before any patch moves, so the later moves read unchanged
        // originals.
        for (int i = 0; i < objItems.Length; ++i)
        {
            basePositions[i] = objItems[i].transform.position;
        }

        for (int i = 0; i < mixedStr.Length; ++i)
        {
            for (int j = 0; j < objItems.Length && mixed[i] == null; ++j)
            {
                if (objItems[j] != null)
                {
                    var info = objItems[j].GetComponent<ObjectInfo>();
                    // Compared case-insensitively, upper-casing both sides.
                    if (info.txt_rus.ToUpper() == mixedStr[i].ToString().ToUpper())
                    {
                        mixed[i] = objItems[j];
                        mixed[i].transform.position = basePositions[i];
                        objItems[j] = null;
                    }
                }
            }
        }

        return mixed;
    }

    private GameObject getFontChar(char c)
    {
        return FONT.getText(fontSize, fontMaterial.name, fontMaterial.mainTexture.name, FONT.Align.CENTER, FONT.VAlign.MIDDLE, 90, c.ToString());
    }

    /// <summary>
    /// Only reacts when nothing is held. It records the touched patch by instance id and disables
    /// the other colliders, so only one patch moves at a time.
    /// </summary>
    private void onItemTouch(int id)
    {
        if (currItemIndex < 0)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                if (items[i] != null)
                {
                    if (items[i].gameObject.GetInstanceID() == id)
                    {
                        currItemIndex = i;
                    }
                    else
                    {
                        items[i].GetComponent<Collider>().enabled = false;
                    }
                }
            }
            playAudio(onTouchItemAudio);

            Debug.Log(currItemIndex + " touched");
        }
    }

    /// <summary>
    /// Release only plays a sound; the solution check waits until the patch has returned to its
    /// base in onItemBack.
    /// </summary>
    private void onItemRelease(int id)
    {
        playAudio(onPlaceItemAudio);
    }

    /// <summary>
    /// Once the held patch is back at its base, it clears the hold, re-enables every collider and
    /// checks the word unless the game has finished.
    /// </summary>
    private void onItemBack(int id)
    {
        var k = getItemIndex(id);
        if (currItemIndex >= 0 && k == currItemIndex)
        {
            currItemIndex = -1;
            for (int i = 0; i < items.Length; ++i)
            {
                if (items[i] != null)
                {
                    items[i].GetComponent<Collider>().enabled = true;
                }
            }
            if (!finished)
            {
                checkFinish();
            }
        }
    }

    /// <summary>
    /// Linear search by instance id; returns -1 when no item matches.
    /// </summary>
    private int getItemIndex(int id)
    {
        for (int i = 0; i < items.Length; ++i)
        {
            if (items != null && items[i].gameObject.GetInstanceID() == id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Joins letters in array order; starting from null, the first += gives just that letter, and
    /// an empty array returns null.
    /// </summary>
    private string getCurrText(GameObject[] objItems)
    {
        string currText = null;
        for (int i = 0; i < objItems.Length; ++i)
        {
            currText += objItems[i].GetComponent<ObjectInfo>().txt_rus;
        }
        return currText;
    }

    /// <summary>
    /// Reads items, which switchItems keeps in left-to-right slot order.
    /// </summary>
    private string getCurrText()
    {
        string currText = null;
        for (int i = 0; i < items.Length; ++i)
        {
            currText += items[i].gameObject.GetComponent<ObjectInfo>().txt_rus;
        }
        return currText;
    }

    /// <summary>
    /// On a match, it disables every collider so nothing can be dragged during the transition,
    /// advances countRound and sends onSuccessMessage. It then slides to the next word, or wins
    /// after the last one.
    /// </summary>
    private void checkFinish()
    {
        var currText = getCurrText();
        if (currText == requiredText)
        {
            foreach (var item in items)
            {
                item.GetComponent<Collider>().enabled = false;
            }
            countRound++;

            SendMessage(onSuccessMessage);

            if (countRound < words.Length)
            {
                NextRound();
                playAudio(onSuccessAudio);
            }
            else
            {
                GameWin();
                finished = true;
            }
        }
    }

    private ObjectDrag[] switchItems(int n1, int n2)
    {
        return switchItems(n1, n2, false);
    }

    /// <summary>
    /// Swaps the two drags' base positions and their entries in items, so items stays in slot
    /// order. With fast, both jump at once. Otherwise, each one not being dragged moves to its new
    /// base, and a dragged one is left under the pointer.
    /// </summary>
    private ObjectDrag[] switchItems(int n1, int n2, bool fast)
    {
        var drag1 = items[n1].GetComponent<ObjectDrag>();
        var drag2 = items[n2].GetComponent<ObjectDrag>();

        var pos1 = drag1.getBasePosition();
        var pos2 = drag2.getBasePosition();

        drag1.setBasePosition(pos2);
        drag2.setBasePosition(pos1);

        if (fast)
        {
            drag1.transform.position = pos2;
            drag2.transform.position = pos1;
        }
        else
        {
            if (!drag1.IsDrag())
            {
                drag1.goToBasePosition();
            }

            if (!drag2.IsDrag())
            {
                drag2.goToBasePosition();
            }
        }

        items[n1] = drag2;
        items[n2] = drag1;

        return items;
    }

    /// <summary>
    /// While a patch is held, its current x is compared with every other patch's base x. With
    /// fontDist 50, coming within 33.3 units triggers a swap.
    /// </summary>
    protected override void Update_This()
    {
        if (currItemIndex >= 0)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                if (i != currItemIndex)
                {
                    var dist = Mathf.Abs(items[currItemIndex].transform.position.x - items[i].getBasePosition().x);
                    if (dist < fontDist * 2f / 3f)
                    {
                        switchItems(currItemIndex, i);
                        // The hold index follows the held patch into the slot it just took.
                        currItemIndex = i;
                        Debug.Log("switch -> " + getCurrText() + " vs " + requiredText); 
                    }
                }
            }
        }
    }
}

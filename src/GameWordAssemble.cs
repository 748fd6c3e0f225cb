using UnityEngine;
using System;

public class GameWordAssemble : Game
{
    public string[] words;
    public GameObject patchProto;

    public Material fontMaterial;

    public int mixCount = 3;
    public string wordsContainer = "WORD";
    public int fontSize = 60;
    public int fontDist = 50;

    public AudioClip onTouchItemAudio;
    public AudioClip onPlaceItemAudio;
    public AudioClip onSuccessAudio;
    public string onSuccessMessage;

    private GameObject objectWord;
    private Vector3 wordBasePos;
    private ObjectDrag[] items;
    private int currItemIndex = -1;

    private int countRound;
    private string requiredText;

    private ProgressBar progressBar;

    protected override void Init ()
    {
        objectWord = findWithNameDeep(wordsContainer);
        wordBasePos = objectWord.transform.localPosition;
        objectWord.transform.localPosition = wordBasePos + Vector3.left * 1400.0f;
        progressBar = findWithNameDeep("PROGRESS").GetComponent<ProgressBar>();
        progressBar.Init(words.Length, 0);

        items = new ObjectDrag[mixCount];
    }

    protected override void StartGame()
    {
        base.StartGame();
        PrepareRound();
    }

    private float getFontDist()
    {
        var f = patchProto.GetComponent<SpriteTextureMap2D>();
        if (f != null) return f.getSize().x;
        var f2 = patchProto.GetComponent<Sprite2D>();
        if (f2 != null) return f2.getSize().x;
        return 0;
    }

    private int getRandomIndex(string word, int[] hasIndexes, int count)
    {
        count++;
        var rnd = UnityEngine.Random.Range(0, word.Length);
        if (word[rnd] == ' ')
        {
            return getRandomIndex(word, hasIndexes, count);
        }
        var isHas = false;

        for (int i = 0; i < hasIndexes.Length; ++i)
        {
            if (hasIndexes[i] >= 0)
            {
                if (count < word.Length * 50)
                {
                    // check neighbours
                    if (Mathf.Abs(rnd - hasIndexes[i]) <= 1 || word[hasIndexes[i]] == word[rnd])
                    {
                        isHas = true;
                    }
                }
                else
                {
                    // only strong check
                    if (rnd == hasIndexes[i]) isHas = true;
                }
            }
        }

        if (isHas)
        {
            return getRandomIndex(word, hasIndexes, count);
        }
        else
        {
            return rnd;
        }
    }

    private int[] getIndexes(string word)
    {
        if (mixCount * 2 >= word.Length)
        {
            Debug.LogError("WORD TOO SHORT!");
            return null;
        }

        int[] a = new int[items.Length];

        for (int i = 0; i < a.Length; ++i)
        {
            a[i] = -1;
        }

        for (int i = 0; i < a.Length; ++i)
        {
            var rnd = getRandomIndex(word, a, 0);
            a[i] = rnd;
            Debug.Log(rnd);
        }
        for (int i = 1; i < a.Length; ++i)
        {
            if (a[i] < a[i - 1])
            {
                var tmp = a[i]; a[i] = a[i - 1]; a[i - 1] = tmp;
            }
        }

        return a;
    }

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
        var pos = wordBasePos + Vector3.right * 1400;
        iTween.MoveTo(objectWord, iTween.Hash("position", pos, "time", 0.5f, "oncompletetarget", gameObject, "islocal", true, "easetype", "linear", "oncomplete", "PrepareRound"));
    }

    private void PrepareRound()
    {
        progressBar.SetCount(countRound + 1);
        clearObjectWord();
        objectWord.transform.localPosition = wordBasePos + Vector3.left * 1400;

        requiredText = null;

        string s = words[countRound];
        int[] a = getIndexes(s);

        GameObject[] objItems = new GameObject[items.Length];

        for (int i = 0, j = 0; i < s.Length; ++i)
        {
            if (s[i] != ' ')
            {
                var fChar = getFontChar(s[i]);
                fChar.transform.parent = objectWord.transform;
                fChar.transform.localPosition = Vector3.right * ((i - (s.Length - 1) / 2f) * fontDist) + Vector3.back;
                for (int k = 0; k < a.Length; ++k)
                {
                    if (a[k] == i)
                    {
                        var holder = (GameObject)Instantiate(patchProto);
                        holder.transform.parent = objectWord.transform;
                        holder.transform.localPosition = fChar.transform.localPosition;

                        fChar.transform.parent = holder.transform;
                        fChar.transform.localPosition = Vector3.back * 0.5f;

                        var oc = holder.AddComponent<ObjectInfo>();
                        oc.txt_rus = s[i].ToString();

                        requiredText += s[i].ToString();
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

        iTween.MoveTo(objectWord, iTween.Hash("position", wordBasePos, "time", 0.5f, "oncompletetarget", gameObject, "islocal", true, "easetype", "linear", "oncompleteparams", objItems, "oncomplete", "StartRound"));
    }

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

    private GameObject[] mixItems(GameObject[] items)
    {
        var currText = getCurrText(items);
        var mixedStr = WordMixer.Mix(currText);

        Debug.Log("mixedStr = " + mixedStr);
        var mixed = new GameObject[items.Length];
        var basePositions = new Vector3[items.Length];

        for (int i = 0; i < items.Length; ++i)
        {
            basePositions[i] = items[i].transform.position;
        }

        for (int i = 0; i < mixedStr.Length; ++i)
        {
            for (int j = 0; j < items.Length && mixed[i] == null; ++j)
            {
                if (items[j] != null)
                {
                    var info = items[j].GetComponent<ObjectInfo>();
                    if (info.txt_rus.ToUpper() == mixedStr[i].ToString().ToUpper())
                    {
                        mixed[i] = items[j];
                        mixed[i].transform.position = basePositions[i];
                        items[j] = null;
                    }
                }
            }
        }

        return mixed;
    }

    private GameObject getFontChar(char c)
    {
        string s = c.ToString();
        return FONT.getText(fontSize, fontMaterial.name, fontMaterial.mainTexture.name, FONT.Align.CENTER, FONT.VAlign.MIDDLE, 90, s);
    }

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

    private void onItemRelease(int id)
    {
        playAudio(onPlaceItemAudio);
    }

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

    private string getCurrText(GameObject[] items)
    {
        string currText = null;
        for (int i = 0; i < items.Length; ++i)
        {
            currText += items[i].GetComponent<ObjectInfo>().txt_rus;
        }
        return currText;
    }

    private string getCurrText()
    {
        string currText = null;
        for (int i = 0; i < items.Length; ++i)
        {
            currText += ((GameObject)items[i].gameObject).GetComponent<ObjectInfo>().txt_rus;
        }
        return currText;
    }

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
                        currItemIndex = i;
                        Debug.Log("switch -> " + getCurrText() + " vs " + requiredText); 
                    }
                }
            }
        }
    }
}

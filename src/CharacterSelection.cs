/*
 * Runs the character store, where each child of this object is one character model and only the
 * selected child is active. Awake rebuilds the list of owned characters from "Character Bought
 * Index_" preference keys and restores the saved selection. The arrow buttons cycle the selection
 * with wrap-around, and while the Store scene is active Update prices it and switches between the
 * buy and play buttons. Buying spends UIManager currency and saves ownership; play saves the
 * selection and back does not, but both fade and then load playScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CharacterSelection : MonoBehaviour
{
    public GameObject[] characterList {get; private set;}
    private int characterIndex;

    public Text characterNameText;
    public Text characterCostText;
    public GameObject buyButton;
    public GameObject playButton;

    private bool isBought;

    [HideInInspector]
    public List<int> characterBoughtIndex;

    /// <summary>
    /// Price of the shown character, recalculated every frame by Update in the Store scene.
    /// </summary>
    private int characterCost = 50;




    private void Awake()
    {
        if (characterList == null)
        {
            characterList = new GameObject[transform.childCount];
        } //for store

        characterBoughtIndex = new List<int>(transform.childCount);
        // Each owned character i is stored under key "Character Bought Index_" + i with value i,
        // so the list holds the indices of owned characters.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (PlayerPrefs.HasKey("Character Bought Index_" + i)) //HasKey tells me if a key already exists, I can't readd to dictionary unless I remove that key
            {
                characterBoughtIndex.Add(PlayerPrefs.GetInt("Character Bought Index_" + i));
            }
        }


        for (int i = 0; i < characterList.Length; i++)
        {
            characterList[i] = transform.GetChild(i).gameObject;
        }

        foreach (GameObject go in characterList)
        {
            go.SetActive(false);
        }

        //default character is bought
        if (!characterBoughtIndex.Contains(PlayerPrefs.GetInt("Character Bought Index_0")))
        {
            // GetInt returns 0 for a missing key, so index 0 is added whenever it was not loaded,
            // and the first character is owned after Awake.
            characterBoughtIndex.Add(0);
        }

        if (PlayerPrefs.HasKey("Character Index"))
        {
            characterIndex = PlayerPrefs.GetInt("Character Index");
        }
        else
        {
            characterIndex = 0;
        }
        characterList[characterIndex].SetActive(true);
        
    }


    void Update()
    {
        if (SceneManager.GetActiveScene().name.Equals("Store"))
        {
            if (characterList[characterIndex].name == "Chick")
            {
                characterCost = 0;
                buyButton.SetActive(false);
                playButton.SetActive(true);
            }
            else
            {
                // Otherwise the price grows with position: index 3 costs 150.
                characterCost = 50 * characterIndex;
            }

            if (!UIManager.instance.IsPointerOverUIObject())
            {
                // A moving touch that is not over a UI element turns the whole row of characters
                // around Y by the horizontal input axis.
                if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    RotateCharacter();
                }
            }

            SetCharacterComponents();
            if (characterBoughtIndex.Contains(characterIndex))
            {
                isBought = true;
                buyButton.SetActive(false);
                if (isBought)
                {
                    characterCost = 0;
                }
                playButton.SetActive(true);
            }
            else
            {
                isBought = false;
                playButton.SetActive(false);
                buyButton.SetActive(true);
                // Unowned characters from index 10 on have a flat price of 500 instead of 50 ×
                // index, and the label is rewritten because SetCharacterComponents already ran
                // this frame.
                if (characterIndex >= 10)
                {
                    characterCost = 500;
                    characterCostText.text = characterCost.ToString();
                }
            }
        }
    }


    private void SetCharacterComponents()
    {
        characterNameText.text = characterList[characterIndex].name;
        characterCostText.text = characterCost.ToString();
    }

    private void RotateCharacter()
    {
        transform.Rotate(0f, -Input.GetAxis("Mouse X") * Time.deltaTime * 200f, 0f);
    }

    public void LeftButton()
    {
        AudioManager.instance.Play2DSound("Buttons");
        characterList[characterIndex].SetActive(false);

        characterIndex--;
        if (characterIndex < 0)
        {
            // Wrap-around: stepping left from 0 with five characters lands on 4; RightButton wraps
            // 4 back to 0.
            characterIndex = characterList.Length - 1;
        }
        characterList[characterIndex].SetActive(true);
    }

    public void RightButton()
    {
        AudioManager.instance.Play2DSound("Buttons");
        characterList[characterIndex].SetActive(false);

        characterIndex++;
        if (characterIndex > characterList.Length - 1)
        {
            characterIndex = 0;
        }
        characterList[characterIndex].SetActive(true);
    }

    public void PlayCharacterButton()
    {
        AudioManager.instance.Play2DSound("Buttons");
        PlayerPrefs.SetInt("Character Index", characterIndex);
        PlayerPrefs.Save();

        StartCoroutine("WaitForFade");
    }

    IEnumerator WaitForFade()
    {
        Fade.Instance.Fader(true, 0.5f);
        // Waits the same 0.5 s as the fade, so the scene loads once the screen is black.
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene("playScene");
    }

    public void BuyCharacterButton()
    {
        AudioManager.instance.Play2DSound("Buttons");
        // Buying is refused silently when currency is short; otherwise the new balance is saved
        // and the index is added both to the list and to preferences, so Awake reloads it next
        // time.
        if(UIManager.instance.currency >= characterCost)
        {
            UIManager.instance.currency -= characterCost;
            PlayerPrefs.SetInt("Currency", UIManager.instance.currency);
            UIManager.instance.currencyText.text = UIManager.instance.currency.ToString();
            buyButton.SetActive(false);
            playButton.SetActive(true);
            characterBoughtIndex.Add(characterIndex);

            PlayerPrefs.SetInt("Character Bought Index_" + characterIndex, characterIndex);
        }
    }

    public void BackButton()
    {
        AudioManager.instance.Play2DSound("Buttons");
        StartCoroutine("WaitForFade");
    }

}

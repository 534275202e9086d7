/*
 * Runs a power-up lottery on a UI Image. While enabled, it cycles through the first nbPowerUps
 * sprites with a fading pulse; RestrictNbPowerUps narrows that pool by level. Spin picks a
 * weighted random index, stops the idle cycle and starts SpinCoroutine. SpinCoroutine flips
 * sprites quickly, then slows until it lands on the chosen one, stores its type in GameData as the
 * extra hazard and makes the go and cancel buttons interactable. The sprites, weights and
 * powerUpTypes share one index order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpLottery : MonoBehaviour
{
    [SerializeField]
    private Sprite[] powerUps;
    [SerializeField]
    private Button goButton;
    [SerializeField]
    private Button cancelButton;

    /// <summary>
    /// Size of the pool used by cycling and by Spin; it stays 2 until RestrictNbPowerUps runs.
    /// </summary>
    int nbPowerUps = 2;
    int currentPowerUp;
    int wantedPowerUp;
    /// <summary>
    /// Equal weights give each allowed power-up the same chance; entries beyond nbPowerUps are
    /// ignored.
    /// </summary>
    int[] powerUpsWeights = new[] { 20, 20, 20, 20, 20 }; // We currently have 5 power ups types
    TrackNodesEnum[] powerUpTypes = new[] { TrackNodesEnum.boost, TrackNodesEnum.slow, TrackNodesEnum.knockout, TrackNodesEnum.swap, TrackNodesEnum.ghost };

    /// <summary>
    /// Non-null only while the idle cycle runs; Spin uses it as a guard and clears it.
    /// </summary>
    Coroutine cycleCoroutine;

    void OnEnable()
    {
        cycleCoroutine = StartCoroutine(CyclePowerUps());
    }

    void OnDisable()
    {
        if(cycleCoroutine != null)
        {
            StopCoroutine(cycleCoroutine);
        }
    }

    /// <summary>
    /// Stadium: 2 below level 5, 3 below level 11, otherwise 4. City: 4 below level 5, otherwise 5.
    /// Any other world: 5.
    /// </summary>
    public void RestrictNbPowerUps(Level l)
    {
        if(l.GetWorld() == WorldsEnum.stadium)
        { 
            if(l.GetNumber() < 5)
            {
                nbPowerUps = 2; //Boost, Slow
            }
            else if(l.GetNumber() < 11)
            { 
                nbPowerUps = 3; //Knockout
            }
            else
            {
                nbPowerUps = 4; //Swap
            }
        }
        else if (l.GetWorld() == WorldsEnum.city)
        {
            if(l.GetNumber() < 5)
            {
                nbPowerUps = 4;
            }
            else
            {
                nbPowerUps = 5; //Ghost
            }
        }
        else
        {
            nbPowerUps = 5;
        }
    }

    IEnumerator CyclePowerUps()
    {
        // The image starts transparent. Each tick fades the alpha to 1 over 0.4 s and back once,
        // within the 1 s wait.
        gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);

        while (true)
        {
            currentPowerUp++;
            // The modulo keeps the index inside the allowed pool as the counter keeps growing.
            gameObject.GetComponent<Image>().sprite = powerUps[currentPowerUp % nbPowerUps];
            LeanTween.alpha(gameObject.GetComponent<RectTransform>(), 1, 0.4f).setLoopPingPong(1);
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator SpinCoroutine()
    {
        LeanTween.cancel(gameObject);//Should be useless
        
        gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        
        // The image makes 15 quick flips 0.05 s apart; after that, each flip waits 0.2 s longer
        // than the one before.
        float waitTimer = 0.05f;

        for(int i = 0; i < 15; i++) 
        {
            currentPowerUp++;
            gameObject.GetComponent<Image>().sprite = powerUps[currentPowerUp % nbPowerUps];
            yield return new WaitForSeconds(waitTimer);
        }

        while(true)
        { 
            currentPowerUp++;
            gameObject.GetComponent<Image>().sprite = powerUps[currentPowerUp % nbPowerUps];
            yield return new WaitForSeconds(waitTimer);
            waitTimer += 0.2f;
            // After four slow flips the timer reaches 0.85, so from then on the first flip that
            // shows wantedPowerUp ends the spin.
            if (currentPowerUp % nbPowerUps == wantedPowerUp)
            {
                if (waitTimer > 0.8f)
                {
                    break;
                }
            }
        }

        // An endless pulsing scale marks the result, and the chosen type is stored before the
        // buttons come back.
        LeanTween.scale(gameObject.GetComponent<RectTransform>(), Vector3.one * 1.1f, 0.5f).setLoopPingPong(-1).setEaseInOutSine();
        GameObject.Find("GameData").GetComponent<GameData>().SetExtraHazard(powerUpTypes[wantedPowerUp]);

        //Reactive Buttons
        goButton.interactable = true;
        cancelButton.interactable = true;
    }


    public void Spin()
    {
        // Spinning needs a running idle cycle, so a second tap during a spin does nothing.
        if(cycleCoroutine != null)
        {
            int totalWeight = 0;
            for (int i = 0; i < nbPowerUps; i++)
            {
                totalWeight += powerUpsWeights[i];
            }

            // Draws from [0, totalWeight), and the loop stops at the first index whose running sum
            // exceeds the draw. E.g. a pool of 3 with weights of 20 gives a total of 60; a draw of
            // 45 passes 20 and 40 and stops at 60, which is index 2.
            int rand = Random.Range(0, totalWeight);
            Debug.Log(rand + "/" + totalWeight);

            int cumulativeWeight = 0;
            wantedPowerUp = 0;
            while (wantedPowerUp < nbPowerUps)
            {
                cumulativeWeight += powerUpsWeights[wantedPowerUp];

                if (cumulativeWeight > rand)
                {
                    //Found value
                    break;
                }

                wantedPowerUp++;
            }

            Debug.Log("Wanted: " + wantedPowerUp);

            StopCoroutine(cycleCoroutine);
            cycleCoroutine = null;

            StartCoroutine(SpinCoroutine());
        }
    }
}

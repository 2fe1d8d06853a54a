/*
 * Counts down a quiz time limit in a HyperText label. startTimer, when activTimer is on, calls
 * TimeByQuestion to set minutes and secondes from the question count and optionTimeQuestion, then
 * sets timerStart. Update then calls timer each frame, which subtracts the frame time and formats
 * m:ss. When minutes is 0 and at most one second is left, Update shows "Fin" and stops.
 * switchTimer flips activTimer and swaps the icons on the button and the label. Call
 * assignIntOptionTime before startTimer for the choice to take effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Candlelight.UI;
public class Timer : MonoBehaviour
{

    public CreatQuestion creatQuestion;
    public int minutes;
    public float secondes;
    public bool activTimer;
    public bool timerStart;

    public GameObject boutonTimer;
    public HyperText timeText;
    public int optionTimeQuestion = 1;
    private int nbreQ = 15;



    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (activTimer && timerStart)
        {
            // Ends the countdown at one second left rather than zero.
            if (minutes == 0 && secondes <= 1)
            {
                timerStart = false;
                timeText.text = "Fin";
            }
            else
            {
                timeText.text = timer();
            }
        }
    }

    

    string timer()
    {
        // At one second or less, a minute is borrowed and the seconds reset to 60. For example, 2
        // minutes and 0.8 s becomes 1 minute and 60 s, which this frame shows as "1:59".
        if (secondes <= 1)
        {
            minutes = minutes - 1;
            secondes = 60;
        }
        secondes = secondes - Time.deltaTime;
        // Seconds are truncated, and single digits are padded with a zero, so 5 seconds shows as
        // ":05".
        int sInt = (int)secondes;
        string timeMessage = null;

        if (sInt >= 10)
        {
            timeMessage = "<quad class=\"timeron\"> " + minutes + ":" + sInt;
        }
        else
        {
            timeMessage = "<quad class=\"timeron\"> " + minutes + ":0" + sInt;
        }
        return timeMessage;
    }

    /// portion de code pour le réglage du timer lors du choix du nbr de questions/QCM
    public void startTimer()
    {
        if (activTimer)
        {
            timerStart = true;
            TimeByQuestion();
        }

    }

    public void TimeByQuestion()
    {
        if (activTimer)
        {
            int nbrQuestion = creatQuestion.nbrQuestion;
            float duration = 0;
            // An option other than 1, 2 or 3 leaves minutes and secondes as they were.
            switch (optionTimeQuestion)
            {
                case 1:
                    duration = nbrQuestion * 1.5f;
                    minutes = (int)duration;
                    // The fractional minutes times 60 become seconds. For example, 7 questions at
                    // 1.5 give 10.5, so 10 minutes and 30 s. Whole durations leave secondes at 0,
                    // so the first tick borrows a minute: 10:00 shows as 9:59.
                    secondes = ((duration - minutes) / 100) * 60 * 100;
                    break;

                case 2:
                    duration = nbrQuestion * 1;
                    minutes = (int)duration;
                    secondes = ((duration - minutes) / 100) * 60 * 100;
                    break;

                case 3:
                    duration = nbrQuestion * 0.75f;
                    minutes = (int)duration;
                    secondes = ((duration - minutes) / 100) * 60 * 100;
                    break;
            }
        }
    }


    public void assignIntOptionTime(int i)
    {
        optionTimeQuestion = i;
    }

    public void switchTimer()
    {
        activTimer = !activTimer;
        if (activTimer == true)
        {
            boutonTimer.GetComponentInChildren<HyperText>().text = "<quad class=\"timeron\"> Timer actif";
            timeText.text = "<quad class=\"timeron\">";

        }
        // Both checks test the new value, so exactly one branch runs per call.
        if (activTimer == false)
        {
            boutonTimer.GetComponentInChildren<HyperText>().text = "<quad class=\"timeroff\"> Timer inactif";

            timeText.text = "<quad class=\"timeroff\">";
        }

    }

}

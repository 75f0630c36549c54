/*
 * Animates a loading message on the attached Text by appending zero to three dots, one more each
 * half second, rereading FileDownloaded.Init.Message every frame.
 */
using UnityEngine;
using UnityEngine.UI;

    public class LoadTextAnim : MonoBehaviour
    {
        private float elapsed;

        void Start()
        {
            GetComponent<Text>().text = FileDownloaded.Init.Message;
        }

        void Update()
        {
            elapsed += Time.deltaTime;

            // Each half-second band picks the dot count; at 0.7 seconds the text ends with one
            // dot.
            if (elapsed > 0.0f && elapsed < 0.5f)
            {
                GetComponent<Text>().text = FileDownloaded.Init.Message;
            }
            else if (elapsed >= 0.5f && elapsed < 1f)
            {
                GetComponent<Text>().text = FileDownloaded.Init.Message + ".";
            }
            else if (elapsed >= 1f && elapsed < 1.5f)
            {
                GetComponent<Text>().text = FileDownloaded.Init.Message + "..";
            }
            else if (elapsed >= 1.5f && elapsed < 2f)
            {
                GetComponent<Text>().text = FileDownloaded.Init.Message + "...";
            }
            else if (elapsed >= 2f)
            {
                elapsed = 0;
            }
        }
    }

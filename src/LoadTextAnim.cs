using UnityEngine;
using UnityEngine.UI;

    public class LoadTextAnim : MonoBehaviour
    {
        private float shotIndex;

        void Start()
        {
            GetComponent<Text>().text = FileDownloaded.Init.Message;
        }

        void Update()
        {
            shotIndex += Time.deltaTime;

            if (shotIndex > 0.0f && shotIndex < 0.5f)
            {
                GetComponent<Text>().text = FileDownloaded.Init.Message;
            }
            else if (shotIndex >= 0.5f && shotIndex < 1f)
            {
                GetComponent<Text>().text = FileDownloaded.Init.Message + ".";
            }
            else if (shotIndex >= 1f && shotIndex < 1.5f)
            {
                GetComponent<Text>().text = FileDownloaded.Init.Message + "..";
            }
            else if (shotIndex >= 1.5f && shotIndex < 2f)
            {
                GetComponent<Text>().text = FileDownloaded.Init.Message + "...";
            }
            else if (shotIndex >= 2f)
            {
                shotIndex = 0;
            }
        }
    }

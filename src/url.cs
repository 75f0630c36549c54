using UnityEngine;

public class url : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Application.OpenURL("http://www.biquge.info/10_10142/");
    }

    // Update is called once per frame
    void Update()
    {

    }
}

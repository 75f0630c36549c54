/*
 * Holds one download entry: its id, number, state and type, plus the list of scene numbers it
 * covers.
 */
using System.Collections;
public struct DownScene{
    public string Id;
    public string Number;   
    public int State;
    public string Type;
    public ArrayList SceneNumbers;
    /// <summary>
    /// A plain scene entry covers only its own number.
    /// </summary>
    public DownScene(string _id, string _scenenumber, int _state) {
        Id = _id;
        Number = _scenenumber;
        State = _state;
        Type = "Scene";
        SceneNumbers = new ArrayList();
        SceneNumbers.Add(_scenenumber);
    }
    /// <summary>
    /// An HX entry keeps the caller's list and appends its own number to it, so the caller's list
    /// changes as well.
    /// </summary>
    public DownScene(string _id, string _number, int _state, ArrayList _scenenumbers) {
        Id = _id;
        Number = _number;
        State = _state;
        Type = "HX";
        SceneNumbers = _scenenumbers;
        SceneNumbers.Add(_number);
    }
}

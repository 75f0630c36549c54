/*
 * Pairs a mutable string key with a JsonData value, both set by the constructor and readable or
 * replaceable through the Key and Value properties.
 */
namespace LitJson
{
	public class JsonKeyValuePair
	{
		JsonData data;
		string key;

		#region Constructors
		public JsonKeyValuePair(string key, JsonData data)
		{
			this.key = key;
			this.data = data;
		}

		#endregion

		#region Public Properties
        public JsonData Value
        {
            get { return data; }
            set { data = value; }
        }
        public string Key
        {
            get { return key; }
            set { key=value; }
        }
     
        #endregion

		
	}
}

/*
 * Declares two plain data holders: a listener record that names an object and a function, and an
 * event that pairs a type string with a Hashtable of arguments.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MN;

namespace JPush
{
    internal class EventListener
    {
        public string name;
        public GameObject listener;
        public string function;
    }

    public class CustomEvent {

        private string _type;
        /// <summary>
        /// Starts empty, so arguments can be added without assigning a table first.
        /// </summary>
        private Hashtable _arguments = new Hashtable();

        public CustomEvent(string eventType = "") {
            _type = eventType;
        }

        public string type {
            get { return _type; }
            set { _type = value; }
        }

        public Hashtable arguments {
            get { return _arguments; }
            set { _arguments = value; }
        }
    }

}

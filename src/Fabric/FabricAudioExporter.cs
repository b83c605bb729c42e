/*
 * Gives the generic audio exporter a concrete Fabric form. The mapping list lives in a
 * Unity-serialised field behind Data. OriginalEventList copies the event names that the current
 * EventManager knows about. It returns an empty array when there is no EventManager instance, so
 * callers never get null.
 */
using System.Collections.Generic;
using Audio;
using PRIBEVAN;
using UnityEngine;

namespace Fabric
{
    public class FabricAudioExporter : AudioExporter<FabricAudioEventMapping>
    {
        [SerializeField]
        private List<FabricAudioEventMapping> _eventMap;
        public override List<FabricAudioEventMapping> Data 
        { 
            get
            {
                return _eventMap;
            }
            protected set
            {
                _eventMap = value;
            }
        }

        public override string[] OriginalEventList
        {
            get
            {
                if(EventManager.Instance == null)
                {
                    return new string[0];
                }
                else
                {
                    return EventManager.Instance._eventList.ToArray();
                }
            }
        }
    }
}

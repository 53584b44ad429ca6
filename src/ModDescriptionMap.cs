/*
 * Maps language codes to ModDescription objects and enumerates them as (language, description)
 * tuples. Reading an unknown language creates and stores an empty description, so lookups never
 * throw but can grow the map.
 */
using System.Collections;
using System.Collections.Generic;

namespace Stalker_Mod_Manager
{
    class ModDescriptionMap : IEnumerable <Nemerle.Builtins.Tuple<string , ModDescription>>
    {
        private readonly Dictionary<string , ModDescription> _map = new Dictionary<string, ModDescription> ();

        public ModDescriptionMap () { }

        public ModDescription this[string language]
        {
            get 
            {
                // The getter mutates the map. For example, reading map["fr"] once makes later
                // enumerations yield a "fr" entry even though nothing was assigned.
                if (!(_map.ContainsKey (language)))
                    _map.Add (language , new ModDescription ());
                return _map[language];
            }
            set
            {
                if (_map.ContainsKey (language)) 
                    _map[language] = value;
                else 
                    _map.Add (language , value);
            }
        }

        public IEnumerator<Nemerle.Builtins.Tuple<string , ModDescription>> GetEnumerator () 
        {
            // A new tuple is built for each entry on every enumeration.
            foreach (var pair in _map)
                yield return new Nemerle.Builtins.Tuple<string , ModDescription> (pair.Key , pair.Value);
        }

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return GetEnumerator ();
        }
    }
}

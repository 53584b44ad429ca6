/*
 * Holds one language's mod metadata. Every field starts as the shared None of option, so an unset
 * value stays distinct from an empty string. A fresh instance, as the map's getter creates,
 * carries no data.
 */
using Nemerle.Core;

namespace Stalker_Mod_Manager
{
    class ModDescription
    {
        public option<string> Author = option<string>.None._N_constant_object;
        public option<string> Description = option<string>.None._N_constant_object;
        public option<string> GameVersion = option<string>.None._N_constant_object;
        public option<bool> IsOverlay = option<bool>.None._N_constant_object;
        public option<string> Name = option<string>.None._N_constant_object;
        public option<string> ReadmePath = option<string>.None._N_constant_object;
        public option<string> Url = option<string>.None._N_constant_object;
        public option<string> Version = option<string>.None._N_constant_object;
    }
}

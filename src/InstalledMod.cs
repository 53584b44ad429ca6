/*
 * Outcome of reading an installed mod: a nested Failure carrying a message, or a nested Mod
 * carrying its metadata.
 */
namespace Stalker_Mod_Manager
{
    abstract class InstalledMod
    {
        protected InstalledMod()
        {
        }

        protected internal sealed class Failure : InstalledMod
        {
            public readonly string message;

            public Failure(string message)
            {
                this.message = message;
            }
        }

        protected internal sealed class Mod : InstalledMod
        {
            public readonly ModMetadata mod;

            public Mod(ModMetadata mod)
            {
                this.mod = mod;
            }
        }
    }
}

/*
 * Bundles what the mod chooser needs about one mod: per-language descriptions, an optional image,
 * folder, path and validity. All fields are readonly and set once through the private constructor.
 * FromRawModData and ToRawModData convert to and from a five-field tuple in the same order, so the
 * conversions round-trip.
 */
using System.Drawing;
using Nemerle.Core;

namespace Stalker_Mod_Manager
{
    class ModChooserData
    {
        private readonly ModDescriptionMap description;
        private readonly option<Bitmap> image;
        private readonly string folder;
        private readonly string path;
        private readonly ModValidity validity;
        
        private ModChooserData(ModDescriptionMap description, option<Bitmap> image, string folder, string path, ModValidity validity) 
        {
            this.description = description;
            this.image = image;
            this.folder = folder;
            this.path = path;
            this.validity = validity;
        }

        public static ModChooserData FromRawModData(ModDescriptionMap description , option<Bitmap> image , string folder , string path , ModValidity validity)
        {
            return new ModChooserData(description, image, folder, path, validity);
        }

        public static Nemerle.Builtins.Tuple<ModDescriptionMap, option<Bitmap>, string, string, ModValidity> ToRawModData(ModChooserData modChooserData)
        {
            return new Nemerle.Builtins.Tuple<ModDescriptionMap, option<Bitmap>, string, string, ModValidity>(modChooserData.description, modChooserData.image, modChooserData.folder, modChooserData.path, modChooserData.validity);
        }

        public string Name {
            // This relies on the English description having a name. The map's getter silently
            // creates an empty "en" entry when none exists, which leaves Name as None for UnSome.
            get { return Option.UnSome(description["en"].Name); }
        }

        public option<Bitmap> Image {
            get { return image; }
        }

        public ModValidity Validity {
            get { return validity; }
        }

        public option<string> Version {
        	// Like Name, this reads only the "en" entry, and a missing one is created empty,
        	// giving None.
        	get { return description["en"].Version; }
        }
        
        
    }
}

/*
 * Keeps the color profiles declared for the document in a map keyed by profile name.
 */
using System;
using ibex4.logical;
using ibex4.renderer;
using ibex4.collections;

namespace ibex4.formattingobjects
{
    class Declarations : FormattingObject
    {
        private ExtendedMap<object, object> _colorProfiles = new ExtendedMap<object, object>();

        public Declarations(FRenderingContext rc) : base(rc) { }

        /// <summary>
        /// Null or empty names and null profiles are ignored, and a repeated name replaces the
        /// earlier profile.
        /// </summary>
        public void addColorProfile(String name, FOColorProfile profile)
        {
            if (name == null || name.Length == 0 || profile == null)
            {
                return;
            }
            _colorProfiles[name] = profile;
        }
    }
}

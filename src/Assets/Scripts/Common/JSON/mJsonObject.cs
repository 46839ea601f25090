namespace Assets.Scripts.Common.JSON
{
    /// <summary>
    /// An object that writes and reads its own JSON fields, by key, through mJsonMappings.
    /// </summary>
    public abstract class mJsonObject
    {
        /// <summary>
        /// Writes the fields into the mappings (m.Set).
        /// </summary>
        protected abstract void GetFields(mJsonMappings m);

        /// <summary>
        /// Reads the fields from the mappings (m.Get).
        /// </summary>
        protected abstract void SetFields(mJsonMappings m);

        internal mJsonMappings ToMappings()
        {
            var m = new mJsonMappings();
            GetFields(m);
            return m;
        }

        internal void FromMappings(mJsonMappings m)
        {
            SetFields(m);
        }
    }
}

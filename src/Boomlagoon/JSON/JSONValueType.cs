namespace Boomlagoon.JSON {
    // Available JSON value types.
    public enum JSONValueType {
        /// <summary>
        /// String is 0, so an unset value reads as String, not Null.
        /// </summary>
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }
}

namespace TorlaNex.MightAndMayhem.Client.Data
{
    //Mapped to the corresponding enum in the server database
    public enum ReceiptValidationTypes
    {
        /// <summary>
        /// Production is 0, so it is the default when no value is set.
        /// </summary>
        Production = 0,
        Sandbox
    }
}

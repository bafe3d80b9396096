namespace Flight.Base
{
    public static class ProductClassExtension
    {
        /// <summary>
        /// The one-letter code of a product class in a contract group key ("F.SHFE"): futures F
        /// (the merged view subscribes as futures), options O, combinations C; any other class
        /// its name.
        /// </summary>
        public static string ToCode(this ProductClass productClass)
        {
            switch (productClass)
            {
                case ProductClass.Futures: return "F";
                case ProductClass.Options: return "O";
                case ProductClass.Combination: return "C";
                default: return productClass.ToString();
            }
        }
    }
}

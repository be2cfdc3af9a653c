namespace SyvaRel
{
    /// <summary>
    /// エラー情報(Validate結果)
    /// </summary>
    public class ValidationError
    {
        /// <summary>
        /// エラー箇所の名称
        /// </summary>
        public string Source
        {
            // Getter-only, so it can be assigned only during construction.
            get;
        }
    }
}

namespace BrilaRo.Models
{
    /// <summary>
    /// A tool setup in the list of the tools page, identified by its position in the part's plan.
    /// </summary>
    public class SelectableToolSetup
    {
        public SelectableToolSetup(int setupIndex)
        {
            SetupIndex = setupIndex;
        }

        public int SetupIndex { get; private set; }

        /// <summary>
        /// The number shown to the operator, counting from 1.
        /// </summary>
        public int Number
        {
            get { return SetupIndex + 1; }
        }
    }
}

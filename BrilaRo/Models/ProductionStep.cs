namespace BrilaRo.Models
{
    /// <summary>
    /// One step of a bend process with its preview.
    /// </summary>
    public class ProductionStep
    {
        public ProductionStep(int stepId, ImageData previewImage)
        {
            StepId = stepId;
            PreviewImage = previewImage;
        }

        public int StepId { get; private set; }

        public ImageData PreviewImage { get; private set; }
    }
}

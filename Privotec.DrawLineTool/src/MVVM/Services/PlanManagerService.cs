/*
 * Exposes the PlanManagerVM singleton as an instance property, asking GetInstance for it on every
 * read instead of caching a reference.
 */
namespace Privotec.DrawLineTool.MVVM.Services
{
    class PlanManagerService
    {
        /// <summary>
        /// <see cref="PlanManagerVM"/>的单实例。
        /// </summary>
        public PlanManagerVM PlanManagerVM
        {
            get
            {
                return Privotec.DrawLineTool.MVVM.PlanManagerVM.GetInstance();
            }
        }

    }
}

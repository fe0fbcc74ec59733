/*
 * Declares one disposal hook that a form section view implements.
 */
namespace Common.Controls.Form
{
    public interface IFormViewSection
    {
        void DisposeFormSectionView();
    }

}

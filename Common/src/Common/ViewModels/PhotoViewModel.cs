/*
 * Empty view model that adds nothing to ViewModelBase.
 */
namespace Common.ViewModels
{
    public class PhotoViewModel : ViewModelBase
    {
        public PhotoViewModel()
        {
            
        }
    }
}

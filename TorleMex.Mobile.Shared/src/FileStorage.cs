/*
 * Declares a class whose constructor and Save method both have empty bodies, so neither has any
 * effect.
 */
namespace TorleMex.Mobile.Shared
{
    public class FileStorage
    {

        #region Constructor

        public FileStorage()
        {
        }

        #endregion

        #region Methods

        public void Save() { }

        #endregion
    }
}

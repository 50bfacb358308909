/*
 * Gives every localization instance the same static AppResources object through its App property.
 */
using SkyManager.locals;


namespace SkyManager.locals
{
    public class localization
    {
        static AppResources app=new AppResources();
       
        public AppResources App
        {
            get
            {
                return app;
            }
        }
    }
}

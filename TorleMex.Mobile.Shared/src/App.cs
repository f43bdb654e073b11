/*
 * Registers every creatable type whose name ends in "Service" as a lazy singleton under its
 * interfaces, then makes MainViewModel the start screen.
 */
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.IoC;
using TorleMex.Mobile.Shared.ViewModels;

namespace TorleMex.Mobile.Shared
{
    public class App : MvvmCross.Core.ViewModels.MvxApplication
    {
        public override void Initialize()
        {
            CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton();
            RegisterAppStart<MainViewModel>();
        }
    }
}

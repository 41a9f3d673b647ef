/*
 * Base for navigable view models: the navigation and data-change hooks do nothing until
 * overridden, and StateChanged exposes stateSubject read-only, so only derived classes can push
 * screen states.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using Yummy.Types;

namespace Yummy.Client.UI

{
    public abstract class NavigationViewModelBase : BindableBase, INavigationAware
    {
        protected readonly Subject<ScreenStates> stateSubject = new Subject<ScreenStates>();
        public virtual string Title { get; protected set; }
        public virtual void OnNavigatedTo()
        {
        }

        public virtual void OnNavigatedFrom()
        {
        }

        public virtual void OnDataChanged(Type t)
        {
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name when a setter calls this without
        /// an argument.
        /// </summary>
        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        public IObservable<ScreenStates> StateChanged
        {
            get
            {
                return stateSubject.AsObservable();
            }
        }


    }



}

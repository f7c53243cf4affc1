using System.Collections.Generic;
using System.Windows;
using ImageGear.Core;
using Drawing;
using Drawing2;

namespace ImageGear.ART
{
    /// <summary>
    /// Base class for marks whose drawing and hit testing are supplied by user code. A subclass
    /// implements Draw and HitTest, and one instance is registered per userType in a static table
    /// shared by all callers.
    /// </summary>
    abstract public class ImGearARTCustomPresentationController : ImGearARTCustomController
    {
        //*************************************************************************

        abstract public void Draw(ImGearARTCustomMark mark, ImGearARTPresentationState presentationState);
        
        //*************************************************************************
        
        abstract public ImGearARTMarkHitTest HitTest(ImGearARTCustomMark mark,
            ImGearARTPresentationState presentationState,
            ImGearDoublePoint devicePoint);

        //*************************************************************************

        protected ImGearARTCustomPresentationController()
        {
        }


        // CustomControllersTable class member function/variable declarations:
            
        /// <summary>
        /// This is a static dictionary used to store all custom controllers
        /// </summary>
        private static Dictionary<string, ImGearARTCustomPresentationController> ControllersTable = new Dictionary<string, ImGearARTCustomPresentationController>();
        

        /// <summary>
        /// static method to look up the custom controller matching the given userType in the controller table
        /// </summary>
        public static ImGearARTCustomPresentationController GetCustomController(string userType)
        {
            // The lock is on the table itself. Lookups and registrations are serialized only as
            // long as every access goes through these two methods.
            lock (ControllersTable)
            {
                // If the custom controller table doesn't contain the key then return nothing.
                if(ControllersTable.ContainsKey(userType) == false)
                {
                    // An unregistered userType yields null rather than an exception, so callers
                    // must handle null. A null userType throws in ContainsKey.
                    return null;
                }

                // return the custom controller associated with the key upstream object
                return ControllersTable[userType];
            }
        }

        /// <summary>
        /// static method to register a custom controller for custom objects with a specific userType
        /// </summary>
        public static void RegisterCustomController(string userType,
            ImGearARTCustomPresentationController controller)
        {
            lock (ControllersTable)
            {
                // Dictionary.Add throws ArgumentException if userType is already registered. A
                // type can be registered only once, and nothing here replaces or removes an entry.
                ControllersTable.Add(userType, controller);
            }
        }


        //Parent class internal member access:


        /// <summary>
        /// wrapper method used to call Draw on the childclass
        /// </summary>
        internal void Render(ImGearARTCustomMark mark, CalloutView view, ArtPlacement placement)
        {
            // Create a presentation state object
            ImGearARTPresentationState presentationState = new ImGearARTPresentationState(view, placement);

            // call into custom draw method.
            this.Draw(mark, presentationState);
        }


        /// <summary>
        /// wrapper method used to call HitTest on the childclass
        /// </summary>
        internal ImGearARTMarkHitTest ProbeHitTest(ImGearARTCustomMark mark, CalloutView view, ArtPlacement placement, ImGearDoublePoint devicePt)
        {
            // Create a presentation state object
            ImGearARTPresentationState presentationState = new ImGearARTPresentationState(view, placement);

            // call into custom hit test method.
            return this.HitTest(mark, presentationState, devicePt);
        }
    }
}

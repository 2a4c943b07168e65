/*
 * Wraps one commissioning record as a selectable list row. Its icon, display name and date are all
 * derived once, at construction.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    #region using

    using System;
    using Converters;
    using Models.App;
    using Models.Device;

    #endregion

    public class CommissioningViewModel : ListItemViewModel
    {
        #region Constructors

        public CommissioningViewModel(Commissioning commissioning, Action<ListItemViewModel> selectItemAction,
            Action<ListItemViewModel> clickItemAction)
            : base(selectItemAction, clickItemAction)
        {
            // The converter gets null for target type, parameter and culture, so only the
            // commissioning's type decides the image source.
            ItemIconSource = (string)new EsmxTypeToCommissioningImageValueConverter().Convert(commissioning.Type, null, null, null);
            Commissioning = commissioning;
            // For example, Id 7 with device name "Hall" gives "7 - Hall".
            Name = $"{commissioning.Id} - {commissioning.DeviceInfo.Name}";
            Date = commissioning.LastModified;
        }

        #endregion

        #region Properties

        public Commissioning Commissioning { get; }

        public DateTime Date { get; private set; }

        public EsmxType Type => Commissioning.Type;

        #endregion
    }
}

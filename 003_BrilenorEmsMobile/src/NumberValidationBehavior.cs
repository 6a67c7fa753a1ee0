/*
 * Entry behavior that colors the text red whenever it does not parse as an int and restores the
 * default color when it does.
 */
using Xamarin.Forms;

namespace Brilenor.Ems.Mobile
{
    //数字输入校验行为
    public class NumberValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            bool isValid;
            // Empty text, decimals and values outside the Int32 range all fail, while "-5" passes.
            isValid = int.TryParse(args.NewTextValue, out int result);
            ((Entry)sender).TextColor = isValid ? Color.Default : Color.Red;
        }
    }
}

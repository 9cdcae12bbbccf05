/*
 * Renders a custom select over a list of strings with two-way binding: the parent passes
 * SelectedValue and is told of changes through SelectedValueChanged. A click or ArrowDown on the
 * toggle button opens a menu above it, and an invisible full-screen button behind the menu closes
 * it on an outside click. _activeIndex is the keyboard highlight over Items only. _focusList asks
 * OnAfterRenderAsync to focus the list after the next render so the list's key handler receives
 * input. When AdditionalButton is true, an extra first entry closes the menu and raises
 * OnOpenSettings instead of selecting anything.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace BriraDex.Components.Scoped;

public class Dropdown : ComponentBase
{
    /// <summary>
    /// Ends with a space so state classes can be appended directly.
    /// </summary>
    private const string ItemButtonClass =
        "w-full text-left px-5 py-3 hover:bg-[#1515156e] focus:bg-[#1515156e] focus:outline-none cursor-pointer ";

    [Inject] private IJSRuntime Js { get; set; }

    // ----- Параметры -----
    [Parameter] public List<string> Items { get; set; } = new();
    [Parameter] public string SelectedValue { get; set; }
    [Parameter] public EventCallback<string> SelectedValueChanged { get; set; }
    [Parameter] public string Placeholder { get; set; } = "Выберите значение";
    [Parameter] public EventCallback OnOpenSettings { get; set; }
    [Parameter] public string Icon { get; set; }
    [Parameter] public bool AdditionalButton { get; set; } = true;

    // ----- Состояние -----
    private bool _open;
    private int _activeIndex = -1; // подсветка под клавиатуру
    private ElementReference _buttonRef;
    private ElementReference _listRef;
    private bool _focusList; // перевести фокус в открытый список после отрисовки

    // ----- Derived -----
    private string SelectedLabel => Items.FirstOrDefault(x => x == SelectedValue) ?? "";

    /// <summary>
    /// The list is hidden by class rather than removed, so the ul and its _listRef capture exist
    /// even while closed and focus can move to it right after opening; bottom-[102%] places it
    /// above the button.
    /// </summary>
    private string MenuClass =>
        "absolute left-0 right-0 mt-2 backdrop-blur z-50 overflow-hidden bg-[#74747435] bottom-[102%] "
        + (_open ? "" : "hidden");

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "relative w-fit min-w-[351px]");
        // Clicks inside the dropdown stop propagating, so click handlers on ancestors do not
        // receive them.
        builder.AddEventStopPropagationAttribute(2, "onclick", true);

        // Toggle button
        builder.OpenElement(3, "button");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
        builder.AddAttribute(5, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleButtonKeyDown));
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "aria-haspopup", "listbox");
        builder.AddAttribute(8, "aria-expanded", _open);
        builder.AddAttribute(9, "class", "flex w-full items-center justify-between gap-3  bg-[#74747435] backdrop-blur text-white px-5 py-4 h-full cursor-pointer");
        builder.AddElementReferenceCapture(10, value => _buttonRef = value);

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "flex items-center gap-3");
        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "class", "w-7 h-7 opacity-90");
        builder.OpenElement(15, "img");
        builder.AddAttribute(16, "src", Icon);
        builder.AddAttribute(17, "alt", "icon");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n            \n            ");
        builder.OpenElement(19, "span");
        builder.AddAttribute(20, "class", "text-2xl truncate");
        builder.AddContent(21, !string.IsNullOrEmpty(SelectedLabel) ? SelectedLabel : Placeholder);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(22, "\n\n        \n        ");

        builder.OpenElement(23, "img");
        builder.AddAttribute(24, "src", "img/arrow.svg");
        builder.AddAttribute(25, "class", "w-6 h-6 transition-transform " + (_open ? "rotate-180" : ""));
        builder.AddAttribute(26, "alt", "arrow");
        builder.CloseElement();
        builder.CloseElement();

        // Invisible backdrop that closes the menu on an outside click
        if (_open)
        {
            // Covers the viewport at z-40, beneath the menu at z-50, so a click anywhere outside
            // the menu lands here and closes it.
            builder.OpenElement(27, "button");
            builder.AddAttribute(28, "class", "fixed inset-0 z-40 cursor-default bg-transparent");
            builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(30, "aria-hidden", "true");
            builder.CloseElement();
        }

        // Menu
        builder.OpenElement(31, "ul");
        builder.AddAttribute(32, "class", MenuClass);
        builder.AddAttribute(33, "role", "listbox");
        builder.AddAttribute(34, "tabindex", "-1");
        builder.AddAttribute(35, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleListKeyDown));
        builder.AddElementReferenceCapture(56, value => _listRef = value);

        if (AdditionalButton)
        {
            builder.OpenElement(36, "li");
            builder.AddAttribute(37, "role", "option");
            builder.AddAttribute(38, "class", "contents text-white");
            builder.OpenElement(39, "button");
            // This entry is not part of Items, so keyboard navigation, which indexes Items only,
            // never highlights it.
            builder.AddAttribute(40, "class", ItemButtonClass + "flex gap-2 items-center");
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSettings));
            builder.OpenElement(42, "span");
            builder.AddAttribute(43, "class", "w-7 h-7 opacity-90");
            builder.OpenElement(44, "img");
            builder.AddAttribute(45, "src", Icon);
            builder.AddAttribute(46, "alt", "icon");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(47, "\n                    Управление персонажами\n                ");
            builder.CloseElement();
            builder.CloseElement();
        }

        // Each pass reuses sequence numbers 48 to 55 and sets no key, so rows are matched by
        // position when Items changes.
        for (int i = 0; i < Items.Count; i++)
        {
            string item = Items[i];
            bool active = i == _activeIndex;

            builder.OpenElement(48, "li");
            builder.AddAttribute(49, "role", "option");
            builder.AddAttribute(50, "aria-selected", item == SelectedValue);
            builder.AddAttribute(51, "class", "contents text-white");
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "class", ItemButtonClass + (active ? "!bg-[#1515156e]" : ""));
            // item is declared inside the loop body, so each lambda captures its own value rather
            // than the last one.
            builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Select(item)));
            builder.AddContent(55, item);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Example: Items shrinking from 5 entries to 2 with _activeIndex 4 gives 1; an empty list
    /// gives -1, meaning no highlight.
    /// </summary>
    protected override void OnParametersSet()
    {
        // A shorter Items list must not leave the highlight past its end.
        _activeIndex = Math.Min(_activeIndex, Items.Count - 1);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The list takes focus once it is shown, so arrow keys reach its handler.
        if (!_focusList) return;
        // Cleared before awaiting FocusAsync so a render during the await does not request focus
        // again.
        _focusList = false;
        await _listRef.FocusAsync();
    }

    // --- Действия ---
    private void Toggle()
    {
        // Closing keeps _activeIndex; it is recomputed from SelectedValue on the next open.
        _open = !_open;
        // FindIndex returns -1 when SelectedValue is not in Items, which leaves nothing
        // highlighted.
        if (_open)
        {
            // При открытии выделим текущий выбранный элемент (если есть)
            _activeIndex = Math.Max(-1, Items.FindIndex(x => x == SelectedValue));
            _focusList = true;
            StateHasChanged();
        }
    }

    private async Task OpenSettings()
    {
        // The settings entry is only visible while the menu is open, so this Toggle closes it
        // before OnOpenSettings runs.
        Toggle();
        await OnOpenSettings.InvokeAsync();
    }

    private void Close()
    {
        _open = false;
    }

    private async Task Select(string item)
    {
        _open = false;

        // SelectedValue is written locally so the label updates at once, and SelectedValueChanged
        // fires only on a real change; picking the current value just closes and refocuses.
        if (SelectedValue != item)
        {
            SelectedValue = item;
            await SelectedValueChanged.InvokeAsync(SelectedValue);
        }

        // вернуть фокус на кнопку
        await _buttonRef.FocusAsync();
    }

    // --- Клавиатура ---
    private void HandleButtonKeyDown(KeyboardEventArgs e)
    {
        switch (e.Key)
        {
            case "ArrowDown":
                _open = true;
                _focusList = true;
                // Opening with ArrowDown highlights the first item only if nothing is highlighted;
                // unlike Toggle, it does not look up SelectedValue.
                if (_activeIndex < 0) _activeIndex = 0;
                break;

            case "Enter":
            case " ":
                // The browser clicks a focused button on Enter and Space, and the click toggles.
                break;

            case "Escape":
                _open = false;
                break;
        }
    }

    private async Task HandleListKeyDown(KeyboardEventArgs e)
    {
        // Keys are ignored while closed or when Items is empty, so Items[_activeIndex] below is
        // never read from an empty list.
        if (!_open || Items.Count == 0) return;

        switch (e.Key)
        {
            case "ArrowDown":
                // Clamped at both ends: ArrowDown on the last of 3 items stays at 2, and ArrowUp
                // from -1 or 0 lands on 0.
                _activeIndex = Math.Min(_activeIndex + 1, Items.Count - 1);
                break;

            case "ArrowUp":
                _activeIndex = Math.Max(_activeIndex - 1, 0);
                break;

            case "Enter":
            case " ":
                // With no highlight (-1), Enter and Space do nothing.
                if (_activeIndex >= 0)
                    await Select(Items[_activeIndex]);
                break;

            case "Escape":
                Close();
                // Focus returns to the toggle button so keyboard use continues from there after
                // closing.
                await _buttonRef.FocusAsync();
                break;
        }
    }
}

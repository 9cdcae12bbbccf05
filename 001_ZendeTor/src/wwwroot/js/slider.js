// Paints the line and dot of each range slider at its input's value.
function paintSlider(input) {
    const item = input.closest('.range-item');
    const percent = (input.value - input.min) / (input.max - input.min) * 100;
    item.querySelector('.active-line').style.width = percent + '%';
    item.querySelector('.active-dot').style.left = percent + '%';
}

function runSlider() {
    document.querySelectorAll('.range-input input[type=range]').forEach(paintSlider);
}

document.addEventListener('input', e => {
    if (e.target.matches('.range-input input[type=range]')) paintSlider(e.target);
});
new MutationObserver(runSlider).observe(document.documentElement, { childList: true, subtree: true });

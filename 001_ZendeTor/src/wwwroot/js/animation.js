// Puts the element with this id into its busy state and back.
function Loading(id) {
    const element = document.getElementById(id);
    if (element) element.classList.add('loading');
}

function Unloading(id) {
    const element = document.getElementById(id);
    if (element) element.classList.remove('loading');
}

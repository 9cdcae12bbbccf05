// The layout's page title and the wait for a page's images.
function setPageTitle(text) {
    const title = document.getElementById('page-title');
    if (title) title.textContent = text;
}

// Resolves true once every image under the selector has loaded or failed.
function waitImagesLoaded(selector) {
    const images = [...document.querySelectorAll(selector + ' img')].filter(img => !img.complete);
    return Promise.all(images.map(img => new Promise(done => {
        img.addEventListener('load', done, { once: true });
        img.addEventListener('error', done, { once: true });
    }))).then(() => true);
}

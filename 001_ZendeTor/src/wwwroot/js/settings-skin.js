// The skin and cape preview on #skin_container, from the launcher's api/my/skin and api/my/cape.
var skinViewer = skinViewer || null;

function reload(random) {
    const canvas = document.getElementById('skin_container');
    if (!canvas) return;
    if (!skinViewer || skinViewer.canvas !== canvas) {
        skinViewer?.dispose();
        skinViewer = new skinview3d.SkinViewer({ canvas, width: 220, height: 280 });
    }
    skinViewer.loadSkin('api/my/skin?r=' + random).catch(() => skinViewer.loadSkin(null));
    skinViewer.loadCape('api/my/cape?r=' + random).catch(() => skinViewer.loadCape(null));
}

new MutationObserver(() => {
    const canvas = document.getElementById('skin_container');
    if (canvas && (!skinViewer || skinViewer.canvas !== canvas)) reload(Date.now());
}).observe(document.documentElement, { childList: true, subtree: true });

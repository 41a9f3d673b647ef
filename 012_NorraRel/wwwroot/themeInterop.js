// Theme preferences for the workspace: read and saved in localStorage, applied as CSS custom
// properties and data attributes on the document element.

const storageKey = "norrarel.theme";

export function getPreferences() {
    try {
        const saved = localStorage.getItem(storageKey);
        return saved ? JSON.parse(saved) : null;
    } catch {
        return null;
    }
}

export function savePreferences(preferences) {
    try {
        localStorage.setItem(storageKey, JSON.stringify(preferences));
    } catch {
        // Storage may be unavailable; the theme still applies for this visit.
    }
}

export function applyTheme(request) {
    const root = document.documentElement;
    root.dataset.theme = request.themeKey;
    root.dataset.themeMode = request.mode;
    root.style.colorScheme = request.mode === "dark" ? "dark" : "light";
    for (const [name, value] of Object.entries(request.cssVariables || {})) {
        if (value === null || value === undefined) {
            root.style.removeProperty(name);
        } else {
            root.style.setProperty(name, value);
        }
    }
}

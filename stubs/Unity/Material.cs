// Stand-in for Unity's Material and Shader (UnityEngine): nothing is drawn; property and keyword values are kept as set.
using System.Collections.Generic;

namespace UnityEngine;

public class Shader : Object {
    internal Shader(string name) { this.name = name; }

    // Any name is found; the shader is made on first request.
    public static Shader Find(string name) {
        foreach (var s in AllOfType<Shader>()) if (s.name == name) return s;
        return new Shader(name);
    }
}

public class Material : Object {
    readonly Dictionary<string, object> properties = new();
    readonly HashSet<string> keywords = new();

    public Material(Shader shader) { this.shader = shader; name = ""; }

    // A copy takes over the source's values.
    public Material(Material source) {
        shader = source.shader;
        name = source.name;
        properties = new(source.properties);
        keywords = new(source.keywords);
    }

    public Shader shader { get; set; }

    public void SetTexture(string name, Texture value) => properties[name] = value;
    public void SetFloat(string name, float value) => properties[name] = value;
    public void SetColor(string name, Color value) => properties[name] = value;
    public void EnableKeyword(string keyword) => keywords.Add(keyword);
}

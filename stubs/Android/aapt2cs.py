#!/usr/bin/env python3
# Stands in for Xamarin.Android's resource designer step. It copies the res folders with lower-case file
# names (aapt takes no upper case; references to them are lowered too), runs Debian's aapt on them, and
# turns the R.java that aapt writes into the C# Resource class that Xamarin would have generated, with
# the file names as written. The class file is rewritten only when it changes; the stamp is always touched.
# usage: aapt2cs.py OUT_DIR NAMESPACE MANIFEST FRAMEWORK_APK RES_DIR...
import os, re, shutil, subprocess, sys

out, ns, manifest, framework, res_dirs = sys.argv[1], sys.argv[2], sys.argv[3], sys.argv[4], sys.argv[5:]
kinds = {'anim': 'Animation', 'animator': 'Animator', 'array': 'Array', 'attr': 'Attribute', 'bool': 'Boolean',
         'color': 'Color', 'dimen': 'Dimension', 'drawable': 'Drawable', 'font': 'Font', 'id': 'Id',
         'integer': 'Integer', 'interpolator': 'Interpolator', 'layout': 'Layout', 'menu': 'Menu',
         'mipmap': 'Mipmap', 'plurals': 'Plurals', 'raw': 'Raw', 'string': 'String', 'style': 'Style',
         'styleable': 'Styleable', 'transition': 'Transition', 'xml': 'Xml'}
names, copies, args = {}, [], []
for i, res in enumerate(res_dirs):
    dst = os.path.join(out, 'res%d' % i)
    shutil.rmtree(dst, ignore_errors=True)
    args += ['-S', dst]
    for folder in sorted(os.listdir(res)):
        for f in sorted(os.listdir(os.path.join(res, folder))):
            names[(folder.split('-')[0], f.split('.')[0].lower())] = f.split('.')[0]
            copies.append((os.path.join(res, folder, f), os.path.join(dst, folder, f.lower())))
ref = re.compile(r'@(\+?)(\w+)/([\w.]+)')
for src, dst in copies:
    os.makedirs(os.path.dirname(dst), exist_ok=True)
    if not src.endswith('.xml'):
        shutil.copyfile(src, dst)
        continue
    with open(src, encoding='utf-8') as f:
        text = ref.sub(lambda m: m.group(0).lower() if (m.group(2), m.group(3).lower()) in names else m.group(0), f.read())
    with open(dst, 'w', encoding='utf-8') as f:
        f.write(text)
gen = os.path.join(out, 'gen')
shutil.rmtree(gen, ignore_errors=True)
os.makedirs(gen)
if subprocess.call(['aapt', 'package', '-f', '-m', '--auto-add-overlay', '-J', gen, '-M', manifest, '-I', framework] + args):
    sys.exit('aapt failed')
java = [os.path.join(d, f) for d, _, fs in os.walk(gen) for f in fs if f == 'R.java'][0]
with open(java, encoding='utf-8') as f:
    text = re.sub(r'/\*.*?\*/', '', f.read(), flags=re.S)
lines = ['// Generated at build by stubs/Android/aapt2cs.py from the R.java that aapt made (Xamarin\'s Resource.designer.cs).',
         'namespace %s' % ns, '{', '\tpublic partial class Resource', '\t{']
for chunk in text.split('public static final class ')[1:]:
    kind = chunk.split()[0]
    lines += ['\t\tpublic partial class %s' % kinds.get(kind, kind.capitalize()), '\t\t{']
    for array, name, value in re.findall(r'public static final int(\[\])? (\w+)\s*=\s*(\{[^}]*\}|[^;]+);', chunk):
        name = names.get((kind, name), name)
        if array:
            lines.append('\t\t\tpublic static int[] %s = new int[] { %s };' % (name, ', '.join(v.strip() for v in value.strip('{} \n').split(',') if v.strip())))
        else:
            lines.append('\t\t\tpublic const int %s = %s;' % (name, value.strip()))
    lines.append('\t\t}')
code = '\n'.join(lines + ['\t}', '}', ''])
path = os.path.join(out, 'Resource.designer.cs')
if not os.path.exists(path) or open(path, encoding='utf-8').read() != code:
    with open(path, 'w', encoding='utf-8') as f:
        f.write(code)
open(os.path.join(out, 'stamp'), 'w').close()
